/*
 * A work package with two required ids, its LEM and its work type. Scaffold, cost codes, project,
 * area, requisition, status, completion and mobile id are all optional.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class WorkPackageModelDto : BaseModelDto
    {
        public string Comments { get; set; }
        public long? ScaffoldId { get; set; }
        public long? CostCode1Id { get; set; }
        public long? CostCode2Id { get; set; }
        public long? CostCode3Id { get; set; }
        public long WorkTypeId { get; set; }
        public long LemId { get; set; }
        public long? ProjectId { get; set; }
        public long? AreaId { get; set; }
        public long? RequisitionId { get; set; }
        public long? ScaffoldStatusId { get; set; }
        /// <summary>
        /// Nullable, so a missing completion value can be told apart from 0.
        /// </summary>
        public int? Completion { get; set; }
        public long? MobileId { get; set; }
    }
}
