/*
 * Carries a scaffold inspection with planned and actual dates, up to three person ids, a tag,
 * comments and a mobile id.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class InspectionTaskModelDto : BaseModelDto
    {
        public long ScaffoldId { get; set; }
        public long? InspectorId { get; set; }
        public long? InspectedBy { get; set; }
        public long? AdditionalInspectedBy { get; set; }
        /// <summary>
        /// Non-nullable, so a DTO built without it holds DateTime.MinValue, unlike the nullable
        /// actual date below.
        /// </summary>
        public DateTime PlannedInspectionDate { get; set; }
        public DateTime? ActualInspectionDate { get; set; }
        public string Description { get; set; }
        public int? ScaffoldTag { get; set; }
        public bool IsActive { get; set; }
        public bool IsCreatedManually { get; set; }
        public int Label { get; set; }
        public string CommentInspector { get; set; }
        public long? MobileId { get; set; }
    }
}
