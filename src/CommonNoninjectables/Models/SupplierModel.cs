/*
 * A row of tbDSupplier holding a supplier label and an active flag.
 */
using SQLite;
using ZalreTia.CommonNoninjectables.Models.Base;

namespace ZalreTia.CommonNoninjectables.Models
{
    [Table("tbDSupplier")]
    public class SupplierModel : BaseModel
    {
        public string Label { get; set; }

        public bool IsActive { get; set; }
    }
}
