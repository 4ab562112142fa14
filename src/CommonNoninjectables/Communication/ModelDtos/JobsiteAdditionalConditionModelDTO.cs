/*
 * Holds an additional condition defined for a jobsite: a label and an active flag.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class JobsiteAdditionalConditionModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public bool IsActive { get; set; }
    }
}
