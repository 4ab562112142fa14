/*
 * Carries a scaffold's measured state in one phase: dimensions, volume and linear meters with
 * manual flags, legs, hours, type and ratio ids, and ModHeight, ModMobilizationDistance and
 * ModElevation ids.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ScaffoldStateModelDto : BaseModelDto
    {
        public long ScaffoldId { get; set; }
        public long ScaffoldPhaseId { get; set; }
        public decimal? MobilizationDistance { get; set; }
        public decimal? Elevation { get; set; }
        public decimal? Length { get; set; }
        public decimal? Width { get; set; }
        public decimal? Height { get; set; }
        public decimal? Volume { get; set; }
        /// <summary>
        /// VolumeManual and LinearMeterManual are nullable bools kept next to their values; this
        /// class does no calculation with them.
        /// </summary>
        public bool? VolumeManual { get; set; }
        public decimal? QuantityForCalculation { get; set; }
        /// <summary>
        /// NoLegs is an int?, whereas RequestModelDto carries NumberOfLegs as decimal?.
        /// </summary>
        public int? NoLegs { get; set; }
        public decimal? LinearMeter { get; set; }
        public bool? LinearMeterManual { get; set; }
        public decimal? Hours { get; set; }
        public long? TypeOfScaffoldId { get; set; }
        public long? BuildDismantleRatioId { get; set; }
        public bool? Hoarding { get; set; }
        public bool? Internal { get; set; }
        public bool? ManWatchRequired { get; set; }
        public long? ModHeightId { get; set; }
        public long? ModMobilizationDistanceId { get; set; }
        public long? ModElevationId { get; set; }
    }
}
