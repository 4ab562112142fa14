/*
 * A row of tbDWorkerHours holding one person's standard, overtime and double-time hours on a work
 * package as decimals, with optional integer from and to times.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbDWorkerHours")]
    public class WorkerHoursModel : BaseModel
    {
        public decimal StandardHours { get; set; }

        public decimal Overtime { get; set; }

        public decimal DoubleTime { get; set; }

        public string WorkPackageId { get; set; }

        public string PersonId { get; set; }

        public int? TimeFrom { get; set; }

        public int? TimeTo { get; set; }
    }
}
