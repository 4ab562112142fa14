/*
 * Carries an estimation's label, description and IsSharedWithXrApp flag, plus nullable requisition
 * and scaffold ids, so either or both may be absent.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class EstimationModelDto : BaseModelDto
    {
        public long? RequisitionId { get; set; }
        public long? ScaffoldId { get; set; }
        public string Label { get; set; }
        public string Description { get; set; }
        public bool IsSharedWithXrApp { get; set; }
    }
}
