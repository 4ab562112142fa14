/*
 * Sets, for one request form field dictionary entry, a default value plus a mandatory flag and
 * three workflow flags.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class JobsiteSpecificRequestFormCriteriaModelDto : BaseModelDto
    {
        public long RequestFormFieldDictionaryId { get; set; }
        public string DefaultCriteria { get; set; }
        public bool Mandatory { get; set; }
        public bool Workflow1 { get; set; }
        public bool WorkFlow2 { get; set; }
        public bool WorkFlow3 { get; set; }
    }
}
