/*
 * Holds an integer article quantity taken off for a scaffold, optionally tied to a requisition.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class TakeOffModelDto : BaseModelDto
    {
        public long ScaffoldId { get; set; }
        public long? RequisitionId { get; set; }
        public long JobsiteUtilizedArticleId { get; set; }
        public int Quantity { get; set; }
    }
}
