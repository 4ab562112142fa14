/*
 * A row of tbDTranslationPhrase giving the phrase text for one translation key in one culture.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbDTranslationPhrase")]
    public class TranslationPhraseModel : BaseModel
    {
        public string Culture { get; set; }

        public string TranslationKey { get; set; }

        public string Phrase { get; set; }
    }
}
