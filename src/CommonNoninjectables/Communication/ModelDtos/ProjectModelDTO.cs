/*
 * Holds only a project label on top of BaseModelDto.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ProjectModelDto : BaseModelDto
    {
        public string Label { get; set; }
    }
}
