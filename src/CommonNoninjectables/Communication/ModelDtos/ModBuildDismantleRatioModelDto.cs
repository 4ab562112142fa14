/*
 * Holds a build/dismantle ratio for a jobsite: a label, a double ModValue and an active flag.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ModBuildDismantleRatioModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public double ModValue { get; set; }
        public long JobsiteId { get; set; }
        public bool IsActive { get; set; }
    }
}
