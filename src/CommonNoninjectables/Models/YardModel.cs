/*
 * A row of tbDYard: a labelled yard with a type id, a book-on-scaffold flag and an active flag.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbDYard")]
    public class YardModel : BaseModel
    {
        public string Label { get; set; }

        public string YardTypeId { get; set; }

        public bool BookOnScaffold { get; set; }

        public bool IsActive { get; set; }
    }
}
