/*
 * A row of tbDStandingMaterial giving an integer quantity of one jobsite article standing on one
 * scaffold.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbDStandingMaterial")]
    public class StandingMaterialModel : BaseModel
    {
        public string ScaffoldId { get; set; }

        public string JobsiteUtilizedArticleId { get; set; }

        public int Quantity { get; set; }
    }
}
