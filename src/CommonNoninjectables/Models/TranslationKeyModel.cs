/*
 * A row of tbDTranslationKey: a key described by text, with its group referenced as a string.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbDTranslationKey")]
    public class TranslationKeyModel : BaseModel
    {
        public string TranslationGroup { get; set; }

        public string Description { get; set; }
    }
}
