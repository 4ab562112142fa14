/*
 * A row of table tbDRequest holding one request: string ids linking project, area, scaffold, three
 * cost codes, template, status and requisition, plus contact details, scaffold sizes and state
 * flags. Dates are kept as strings, and most optional answers are nullable, so an unanswered field
 * stays null rather than false or zero. Ids that begin with an underscore, the form CreateNewId
 * produces, count as local only.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbDRequest")]
    public class RequestModel : BaseModel
    {
        public string RequestorId { get; set; }

        public string ContactInformation { get; set; }

        public string ProjectId { get; set; }

        public string AreaId { get; set; }

        public string ScaffoldId { get; set; }

        public string CostCode1Id { get; set; }

        public string CostCode2Id { get; set; }

        public string CostCode3Id { get; set; }

        public string EWP { get; set; }

        public string FIWP { get; set; }

        public string RequisitionTypeId { get; set; }

        /// <summary>
        /// Stored as text, like ForecastDismantleDate, Timestamp, RequestedDate and
        /// FirstStatusChangeFromNewToForApprovalDate; parsing is left to the caller.
        /// </summary>
        public string PlannedDate { get; set; }

        public string DisciplineId { get; set; }

        public bool? NightShift { get; set; }

        public string NavisWorksTagNumber { get; set; }

        public bool? DesignNeeded { get; set; }

        public bool? FixedErectionDate { get; set; }

        public bool? Engineering { get; set; }

        public string Description { get; set; }

        public string EquipmentNumber { get; set; }

        public string ScaffoldReferenceNumber { get; set; }

        public string ContactName { get; set; }

        public string ContactPhoneNumber { get; set; }

        public string ContactComment { get; set; }

        public string Notes { get; set; }

        public string LocationOnJobsite { get; set; }

        public string SpecialBuildingInstructions { get; set; }

        public string DropOffLocation { get; set; }

        public string ModTypeOfScaffoldId { get; set; }

        /// <summary>
        /// Sizes, volume, leg count and distances are nullable doubles here, whereas
        /// ScaffoldStateModel keeps similar values as decimals, so copying between them needs a
        /// conversion.
        /// </summary>
        public double? ScaffoldLength { get; set; }

        public double? ScaffoldWidth { get; set; }

        public double? ScaffoldHeight { get; set; }

        public double? Volume { get; set; }

        public bool? ManualCalculationsVolume { get; set; }

        public double? NumberOfLegs { get; set; }

        public double? LinearMeters { get; set; }

        public bool? ManualCalculationLinearMeters { get; set; }

        public string ModBuildDismantleRatioId { get; set; }

        public bool? Hoarding { get; set; }

        public bool? Internal { get; set; }

        public bool? ManwatchNeeded { get; set; }

        public double? MobilizationDistance { get; set; }

        public double? Elevation { get; set; }

        public string CommentRequisition { get; set; }

        public string CommentApprover { get; set; }

        public string RequestFormTemplateId { get; set; }

        public string RequisitionId { get; set; }

        public string RequestStatusId { get; set; }

        public string ApprovedByUserId { get; set; }

        public string Label { get; set; }

        public string ForecastDismantleDate { get; set; }

        /// <summary>
        /// Nullable integer; null means no workflow operation is set.
        /// </summary>
        public int? WorkflowOperation { get; set; }

        /// <summary>
        /// Unlike the nullable answers above, these flags are plain bools, stored as false until
        /// set.
        /// </summary>
        public bool IsEdited { get; set; }

        public bool IsSavedWithStatusChange { get; set; }

        public bool IsOverwritten { get; set; }

        public bool IsTemplateOrCriteriaChanged { get; set; }

        public bool IsBroken { get; set; }

        public bool IsTemplateDeleted { get; set; }

        public string Timestamp { get; set; }

        public string RequestedDate { get; set; }

        public string FirstStatusChangeFromNewToForApprovalDate { get; set; }

        public bool IsValid { get; set; }

        /// <summary>
        /// Marked Ignore, so it is not a column and is lost when the row is reloaded from SQLite.
        /// </summary>
        [Ignore]
        public string MobileId { get; set; }

        /// <summary>
        /// A null Id or one starting with "_" counts as local: "_123" and null give true, "123"
        /// gives false; Ignore keeps this computed value out of the table.
        /// </summary>
        [Ignore]

        public bool IsLocalOnly => Id == null || Id.StartsWith("_");
    }
}
