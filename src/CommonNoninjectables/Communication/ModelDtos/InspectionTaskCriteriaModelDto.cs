/*
 * Records how one jobsite criterion turned out on one inspection task, linking the two by id.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class InspectionTaskCriteriaModelDto : BaseModelDto
    {
        public long InspectionTaskId { get; set; }
        public long InspectionCriteriaByJobsiteId { get; set; }
        /// <summary>
        /// Null leaves the state unset.
        /// </summary>
        public int? CriteriaState { get; set; }
        public string Comment { get; set; }
        public bool IsActive { get; set; }
    }
}
