/*
 * Describes one inspection criterion configured for a jobsite, with its text, default state,
 * default-active flag and sort position.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class InspectionCriteriaByJobsiteModelDto : BaseModelDto
    {
        public long JobsiteId { get; set; }
        public string CriteriaText { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Nullable, so a criterion can have no default state.
        /// </summary>
        public int? DefaultCriteriaState { get; set; }
        public bool IsDefaultActive { get; set; }
        public int Order { get; set; }
        public bool IsActive { get; set; }
    }
}
