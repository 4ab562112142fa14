/*
 * A translation group: the base id and deletion flag plus a description.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class TranslationGroupModelDto : BaseModelDto
    {
        public string Description { get; set; }
    }
}
