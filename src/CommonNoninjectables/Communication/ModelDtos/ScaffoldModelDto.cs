/*
 * Describes a scaffold: label, description, status and area ids, optional cost codes and
 * discipline, planned and actual dates, design and hold flags, tag, contact fields, comments,
 * reference numbers and deviating rent dates.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ScaffoldModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public int? Completion { get; set; }
        public string Description { get; set; }
        public long ScaffoldStatusId { get; set; }
        public long AreaId { get; set; }
        public long? CostCode1Id { get; set; }
        public long? CostCode2Id { get; set; }
        public long? CostCode3Id { get; set; }
        /// <summary>
        /// Planned dates exist for erect, add-on and dismantle, but actual dates only for erect and
        /// add-on.
        /// </summary>
        public DateTime? ScaffoldPlannedErectDate { get; set; }
        public DateTime? ScaffoldPlannedAddOnDate { get; set; }
        public DateTime? ScaffoldPlannedDismantleDate { get; set; }
        public DateTime? ScaffoldErectDate { get; set; }
        public DateTime? ScaffoldAddOnDate { get; set; }
        public long? DisciplineId { get; set; }
        public string NavisWorksTagNumber { get; set; }
        /// <summary>
        /// DesignNeeded is a plain bool here, while RequestModelDto keeps it nullable, so a null
        /// from a request cannot be held in this field.
        /// </summary>
        public bool DesignNeeded { get; set; }
        public bool? FixedErectionDate { get; set; }
        public bool? StructuralCalculation { get; set; }
        public string LocationOnSite { get; set; }
        public string SpecialBuildingInstructions { get; set; }
        public string DropOffLocation { get; set; }
        public bool IsOnHold { get; set; }
        public int? ScaffoldTag { get; set; }
        public string EquipmentNumber { get; set; }
        public string ScaffoldContactName { get; set; }
        public string ScaffoldContactPhoneNumber { get; set; }
        public string ScaffoldContactComment { get; set; }
        public string CommentScaffold { get; set; }
        public string Ewp { get; set; }
        public string Fiwp { get; set; }
        public string ScaffoldReferenceNumber { get; set; }
        /// <summary>
        /// Both deviating rent dates are nullable and independent of each other.
        /// </summary>
        public DateTime? DeviatingStartOfRent { get; set; }
        public DateTime? DeviatingStopOfRent { get; set; }
    }
}
