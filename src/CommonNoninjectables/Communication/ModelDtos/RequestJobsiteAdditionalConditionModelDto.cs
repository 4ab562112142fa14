using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    /// <summary>
    /// Link between a request and an additional job-site condition.
    /// </summary>
    public class RequestJobsiteAdditionalConditionModelDto : BaseModelDto
    {
        public long RequestId { get; set; }
        public long JobsiteAdditionalConditionId { get; set; }
    }
}
