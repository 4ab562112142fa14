/*
 * Attaches a jobsite additional condition to a scaffold for a given scaffold phase, all by id.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ScaffoldAdditionalConditionModelDto : BaseModelDto
    {
        public long ScaffoldId { get; set; }
        public long JobsiteAdditionalConditionId { get; set; }
        public long ScaffoldPhaseId { get; set; }
    }

}
