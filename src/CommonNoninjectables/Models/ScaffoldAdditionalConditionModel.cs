/*
 * A row of tbLScaffoldAdditionalCondition linking a scaffold, a jobsite additional condition and a
 * scaffold phase by string ids.
 */
namespace ZalreTia.CommonNoninjectables.Models
{
    using SQLite;
    using global::ZalreTia.CommonNoninjectables.Models.Base;

    [Table("tbLScaffoldAdditionalCondition")]
    public class ScaffoldAdditionalConditionModel : BaseModel
    {
        public string ScaffoldId { get; set; }

        public string JobsiteAdditionalConditionId { get; set; }

        public string ScaffoldPhaseId { get; set; }
    }
}
