/*
 * A row of tbDScaffoldState holding one scaffold's measurements for one phase: distance,
 * elevation, size, volume, legs, linear meters and hours as nullable decimals, manual-entry flags,
 * and ids for scaffold type, build/dismantle ratio and height, distance and elevation modifiers.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbDScaffoldState")]
    public class ScaffoldStateModel : BaseModel
    {
        public string ScaffoldId { get; set; }

        public string ScaffoldPhaseId { get; set; }

        public decimal? MobilizationDistance { get; set; }

        public decimal? Elevation { get; set; }

        public decimal? Length { get; set; }

        public decimal? Width { get; set; }

        public decimal? Height { get; set; }

        public decimal? Volume { get; set; }

        /// <summary>
        /// Paired with Volume, as LinearMeterManual is with LinearMeter; all are nullable, so null
        /// differs from false or zero.
        /// </summary>
        public bool? VolumeManual { get; set; }

        public decimal? QuantityForCalculation { get; set; }

        /// <summary>
        /// An integer here, whereas RequestModel.NumberOfLegs is a double.
        /// </summary>
        public int? NoLegs { get; set; }

        public decimal? LinearMeter { get; set; }

        public bool? LinearMeterManual { get; set; }

        public decimal? Hours { get; set; }

        public string TypeOfScaffoldId { get; set; }

        public string BuildDismantleRatioId { get; set; }

        public bool? Hoarding { get; set; }

        public bool? Internal { get; set; }

        public bool? ManWatchRequired { get; set; }

        public string ModHeightId { get; set; }

        public string ModMobilizationDistanceId { get; set; }

        public string ModElevationId { get; set; }
    }
}
