/*
 * Describes a scaffold status: label, sort order, an optional default work type id and a
 * completion-slider flag.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ScaffoldStatusModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public bool ShowCompletionSlider { get; set; }
        public long? DefaultWorkTypeId { get; set; }
        public int Order { get; set; }
    }
}
