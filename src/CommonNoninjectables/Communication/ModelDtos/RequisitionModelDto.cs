/*
 * Describes a requisition on a scaffold: label, status and type ids, completion, cost codes, team,
 * three dates, comment and active flag.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class RequisitionModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public long ScaffoldId { get; set; }
        public long ScaffoldStatusId { get; set; }
        public int? Completion { get; set; }
        public long? CostCode1Id { get; set; }
        public long? CostCode2Id { get; set; }
        public long? CostCode3Id { get; set; }
        public long? TeamId { get; set; }
        /// <summary>
        /// Date is non-nullable and holds DateTime.MinValue when unset, while ActualDate and
        /// PlannedDate may be null.
        /// </summary>
        public DateTime Date { get; set; }
        public DateTime? ActualDate { get; set; }
        public DateTime? PlannedDate { get; set; }
        public long RequisitionTypeId { get; set; }
        public string Comment { get; set; }
        public bool IsActive { get; set; }
    }
}
