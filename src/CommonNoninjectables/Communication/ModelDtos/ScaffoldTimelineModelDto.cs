/*
 * Records one booked scaffold status entry: booking date, status id, optional percent, and
 * optional source requisition or work package ids with an evaluation time.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ScaffoldTimelineModelDto : BaseModelDto
    {
        public DateTime BookingDate { get; set; }
        public long ScaffoldStatusByJobsiteId { get; set; }
        public int? Percent { get; set; }
        public long ScaffoldId { get; set; }
        public long? SourceRequisitionId { get; set; }
        public long? SourceLemWorkpackageId { get; set; }
        public DateTime? EvaluationTime { get; set; }
    }
}
