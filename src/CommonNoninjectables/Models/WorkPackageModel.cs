/*
 * A row of tbDWorkPackages: a work package linked by string ids to scaffold, three cost codes,
 * work type, LEM, project, area, requisition and scaffold status, with comments and an optional
 * completion.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using global::ZalreTia.CommonNoninjectables.Models.Base;
    using SQLite;

    [Table("tbDWorkPackages")]
    public class WorkPackageModel : BaseModel
    {
        public string Comments { get; set; }

        public string ScaffoldId { get; set; }

        public string CostCode1Id { get; set; }

        public string CostCode2Id { get; set; }

        public string CostCode3Id { get; set; }

        public string WorkTypeId { get; set; }

        public string LemId { get; set; }

        public string ProjectId { get; set; }

        public string AreaId { get; set; }

        public string RequisitionId { get; set; }

        public string ScaffoldStatusId { get; set; }

        public int? Completion { get; set; }

        /// <summary>
        /// Marked Ignore, so it is not stored and is empty after a reload from SQLite.
        /// </summary>
        [Ignore]
        public string MobileId { get; set; }

        /// <summary>
        /// Id must be set before reading this; it is true only when Id starts with "_", and Ignore
        /// keeps it out of the table.
        /// </summary>
        [Ignore]

        public bool IsLocalOnly => Id.StartsWith("_");

        /// <summary>
        /// The Ignore above applies only to IsLocalOnly, so this flag is a stored column.
        /// </summary>
        public bool IsOverwritten { get; set; }
    }
}
