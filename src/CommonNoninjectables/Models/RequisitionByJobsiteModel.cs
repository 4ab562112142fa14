/*
 * A row of tbDRequisitionByJobsite tying a requisition type id to a uniqueness flag.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models
{
    [Table("tbDRequisitionByJobsite")]
    public class RequisitionByJobsiteModel : BaseModel
    {
        public bool IsUnique { get; set; }

        public string RequisitionTypeId { get; set; }
    }
}
