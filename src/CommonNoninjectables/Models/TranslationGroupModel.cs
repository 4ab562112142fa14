/*
 * A row of tbDTranslationGroup holding only a group description beside the id.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbDTranslationGroup")]
    public class TranslationGroupModel : BaseModel
    {
        public string Description { get; set; }
    }
}
