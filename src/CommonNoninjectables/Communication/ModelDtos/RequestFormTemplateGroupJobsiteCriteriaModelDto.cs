/*
 * Places a jobsite request form criterion at an order within a template group; the criterion id is
 * nullable.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class RequestFormTemplateGroupJobsiteCriteriaModelDto : BaseModelDto
    {
        public long RequestFormTemplateGroupId { get; set; }
        public long? JobsiteSpecificRequestFormCriteriaId { get; set; }
        public int Order { get; set; }
    }
}
