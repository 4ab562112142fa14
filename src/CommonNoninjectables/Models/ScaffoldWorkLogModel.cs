/*
 * A row of tbDScaffoldWorkLog pairing a scaffold id with a day stored as text.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbDScaffoldWorkLog")]
    public class ScaffoldWorkLogModel : BaseModel
    {
        public string ScaffoldId { get; set; }

        public string Day { get; set; }
    }
}
