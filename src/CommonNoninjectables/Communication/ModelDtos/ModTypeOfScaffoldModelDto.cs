/*
 * Describes a jobsite scaffold type with a double ModValue, service number, unit text,
 * abbreviation, optional volume range and optional load class.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ModTypeOfScaffoldModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public double ModValue { get; set; }
        public long JobsiteId { get; set; }
        public bool IsActive { get; set; }
        public string ServiceNumber { get; set; }
        public string MeasureUnit { get; set; }
        public string Abbreviation { get; set; }
        public double? VolumeFrom { get; set; }
        public double? VolumeTo { get; set; }
        /// <summary>
        /// Null when no load class is set.
        /// </summary>
        public long? LoadClassId { get; set; }
    }
}
