/*
 * A row of tbDTakeOff giving an integer quantity of one jobsite article for a scaffold and
 * requisition.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbDTakeOff")]
    public class TakeOffModel : BaseModel
    {
        public string ScaffoldId { get; set; }

        public string RequisitionId { get; set; }

        public string JobsiteUtilizedArticleId { get; set; }

        public int Quantity { get; set; }
    }
}
