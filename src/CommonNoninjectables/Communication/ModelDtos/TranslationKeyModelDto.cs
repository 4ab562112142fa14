/*
 * A translation key; TranslationGroup holds the long id of its group, not an object.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class TranslationKeyModelDto : BaseModelDto
    {
        public long TranslationGroup { get; set; }
        public string Description { get; set; }
    }
}
