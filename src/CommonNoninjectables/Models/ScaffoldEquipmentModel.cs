/*
 * A row of tbLScaffoldEquipment linking one equipment id to one scaffold id.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbLScaffoldEquipment")]
    public class ScaffoldEquipmentModel : BaseModel
    {
        public string EquipmentId { get; set; }

        public string ScaffoldId { get; set; }
    }
}
