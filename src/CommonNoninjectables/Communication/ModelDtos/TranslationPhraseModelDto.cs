/*
 * One phrase text for a key in a culture; both the culture and the key are referenced by long id.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class TranslationPhraseModelDto : BaseModelDto
    {
        public long Culture { get; set; }
        public long TranslationKey { get; set; }
        public string Phrase { get; set; }
    }
}
