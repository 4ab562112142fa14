/*
 * A row of tbDWorkTypes: a labelled work type with active flag, default regular hours as a
 * decimal, scaffold-booking flag, linked scaffold status, requisition-required flag and an integer
 * order.
 */
using SQLite;
using ZalreTia.CommonNoninjectables.Models.Base;

namespace ZalreTia.CommonNoninjectables.Models
{
    [Table("tbDWorkTypes")]
    public class WorkTypeModel : BaseModel
    {
        public string Label { get; set; }

        public bool IsActive { get; set; }

        public decimal DefaultRegularHours { get; set; }

        public bool IsBookableOnScaffolds { get; set; }

        public string ScaffoldStatusId { get; set; }

        public bool RequisitionIsMandatory { get; set; }

        public int OrderId { get; set; }
    }
}
