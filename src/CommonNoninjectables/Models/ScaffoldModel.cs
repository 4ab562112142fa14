/*
 * A row of tbDScaffolds describing one labelled scaffold: status, area, three cost codes,
 * discipline, planned and actual dates, build instructions and locations, contact details,
 * reference numbers and rent-period overrides. Links to other tables are string ids and dates are
 * kept as strings.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Interfaces;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbDScaffolds")]
    public class ScaffoldModel : BaseModel, ILabeledBaseModel
    {
        public string Label { get; set; }

        /// <summary>
        /// Nullable, so a scaffold without a recorded completion holds null rather than 0.
        /// </summary>
        public int? Completion { get; set; }

        public string Description { get; set; }

        public string ScaffoldStatusId { get; set; }

        public string AreaId { get; set; }

        public string CostCode1Id { get; set; }

        public string CostCode2Id { get; set; }

        public string CostCode3Id { get; set; }

        /// <summary>
        /// The planned erect, add-on and dismantle dates and the actual erect and add-on dates are
        /// all strings; there is no actual dismantle date field.
        /// </summary>
        public string ScaffoldPlannedErectDate { get; set; }

        public string ScaffoldPlannedAddOnDate { get; set; }

        public string ScaffoldPlannedDismantleDate { get; set; }

        public string ScaffoldErectDate { get; set; }

        public string ScaffoldAddOnDate { get; set; }

        public string DisciplineId { get; set; }

        public string NavisWorksTagNumber { get; set; }

        /// <summary>
        /// A plain bool here, while RequestModel keeps DesignNeeded as bool?, so copying a
        /// request's null answer needs a default.
        /// </summary>
        public bool DesignNeeded { get; set; }

        public bool? FixedErectionDate { get; set; }

        public bool? StructuralCalculation { get; set; }

        public string LocationOnSite { get; set; }

        public string SpecialBuildingInstructions { get; set; }

        public string DropOffLocation { get; set; }

        public bool IsOnHold { get; set; }

        /// <summary>
        /// Nullable integer tag; null means no tag is assigned.
        /// </summary>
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
        /// Both rent overrides are strings and may stay null.
        /// </summary>
        public string DeviatingStartOfRent { get; set; }

        public string DeviatingStopOfRent { get; set; }
    }
}
