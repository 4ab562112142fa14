/*
 * A row of tbDScaffoldTimeline recording a scaffold's status on a booking date, with an optional
 * percentage, the requisition or LEM work package it came from, and an evaluation time, all as
 * strings except the percent.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models
{
    [Table("tbDScaffoldTimeline")]
    public class ScaffoldTimelineModel : BaseModel
    {
        public string BookingDate { get; set; }

        public string ScaffoldStatusByJobsiteId { get; set; }

        public int? Percent { get; set; }

        public string ScaffoldId { get; set; }

        public string SourceRequisitionId { get; set; }

        public string SourceLemWorkpackageId { get; set; }

        public string EvaluationTime { get; set; }
    }
}
