/*
 * Plain data object for a discipline: a label and an active flag, on top of BaseModelDto.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class DisciplineModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public bool IsActive { get; set; }
    }
}
