/*
 * Holds a requisition type entry for a jobsite with an IsUnique flag.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class RequisitionByJobsiteModelDto : BaseModelDto
    {
        public long RequisitionTypeId { get; set; }
        public bool IsUnique { get; set; }
    }
}
