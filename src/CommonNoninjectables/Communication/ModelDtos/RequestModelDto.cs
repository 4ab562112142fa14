/*
 * Carries a full request: requestor and contact details, location and cost-code ids, scaffold
 * dimensions and calculation flags, ids used for calculation, comments, and workflow data such as
 * status, template, approver, timestamps and a mobile id.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class RequestModelDto : BaseModelDto
    {
        /// <summary>
        /// Most form fields are nullable, bools included, so an unanswered field stays null instead
        /// of defaulting to false or 0.
        /// </summary>
        public long? RequestorId { get; set; }
        public string ContactInformation { get; set; }
        public long? ProjectId { get; set; }
        public long? AreaId { get; set; }
        public long? ScaffoldId { get; set; }
        public long? CostCode1Id { get; set; }
        public long? CostCode2Id { get; set; }
        public long? CostCode3Id { get; set; }
        public string EWP { get; set; }
        public string FIWP { get; set; }
        public long? RequisitionTypeId { get; set; }
        public DateTime? PlannedDate { get; set; }
        public long? DisciplineId { get; set; }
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
        public long? ModTypeOfScaffoldId { get; set; }
        public decimal? ScaffoldLength { get; set; }
        public decimal? ScaffoldWidth { get; set; }
        public decimal? ScaffoldHeight { get; set; }
        public decimal? Volume { get; set; }
        /// <summary>
        /// The manual flags sit next to the values they qualify; nothing in this class recomputes
        /// volume or linear meters.
        /// </summary>
        public bool? ManualCalculationsVolume { get; set; }
        public decimal? NumberOfLegs { get; set; }
        public decimal? LinearMeters { get; set; }
        public bool? ManualCalculationLinearMeters { get; set; }
        public long? ModBuildDismantleRatioId { get; set; }
        public bool? Hoarding { get; set; }
        public bool? Internal { get; set; }
        public bool? ManwatchNeeded { get; set; }
        public decimal? MobilizationDistance { get; set; }
        public decimal? Elevation { get; set; }
        public string CommentRequisition { get; set; }
        public string CommentApprover { get; set; }

        /// <summary>
        /// RequestFormTemplateId, RequestStatusId and JobsiteId are non-nullable, so an unset one
        /// holds 0, while the requisition and approver ids may be null.
        /// </summary>
        public long RequestFormTemplateId { get; set; }
        public long? RequisitionId { get; set; }
        public long RequestStatusId { get; set; }
        public long JobsiteId { get; set; }
        public long? ApprovedByUserId { get; set; }

        /// <summary>
        /// Label is text here, while several other DTOs in this set use numeric labels.
        /// </summary>
        public string Label { get; set; }

        public DateTime? ForecastDismantleDate { get; set; }
        public int? WorkflowOperation { get; set; }
        /// <summary>
        /// Non-nullable, so a request built without it carries DateTime.MinValue.
        /// </summary>
        public DateTime Timestamp { get; set; }
        public long? MobileId { get; set; }
        public bool IsSavedWithStatusChange { get; set; }
        public DateTime? RequestedDate { get; set; }
        public DateTime? FirstStatusChangeFromNewToForApprovalDate { get; set; }
    }
}
