/*
 * A row of tbDRequisitions: a labelled requisition linked to a scaffold, scaffold status, three
 * cost codes, a team and a requisition type, with a comment and active flag.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using global::ZalreTia.CommonNoninjectables.Interfaces;
    using global::ZalreTia.CommonNoninjectables.Models.Base;
    using SQLite;

    [Table("tbDRequisitions")]
    public class RequisitionModel : BaseModel, ILabeledBaseModel
    {
        public string Label { get; set; }

        public string ScaffoldId { get; set; }

        public string ScaffoldStatusId { get; set; }

        /// <summary>
        /// Nullable, so an unset completion stays null rather than 0.
        /// </summary>
        public int? Completion { get; set; }

        public string CostCode1Id { get; set; }

        public string CostCode2Id { get; set; }

        public string CostCode3Id { get; set; }

        public string TeamId { get; set; }

        /// <summary>
        /// Date, ActualDate and PlannedDate are stored as strings, not DateTime.
        /// </summary>
        public string Date { get; set; }

        public string ActualDate { get; set; }

        public string PlannedDate { get; set; }

        public string RequisitionTypeId { get; set; }

        public string Comment { get; set; }

        public bool IsActive { get; set; }
    }
}
