/*
 * Hours one person booked on one work package, split into standard time, overtime and double time,
 * with optional start and end times.
 */
using System;
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class WorkerHoursModelDto : BaseModelDto
    {
        public double StandardHours { get; set; }
        public double Overtime { get; set; }
        public double DoubleTime { get; set; }
        public long WorkPackageId { get; set; }
        public long PersonId { get; set; }
        /// <summary>
        /// Either bound may be null, and nothing in this type ties them to the hour totals.
        /// </summary>
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
    }
}
