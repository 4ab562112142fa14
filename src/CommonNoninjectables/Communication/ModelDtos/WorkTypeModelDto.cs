/*
 * A work type with a label, default regular hours, flags for scaffold booking and for a mandatory
 * requisition, an optional scaffold status and an OrderId.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class WorkTypeModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public bool IsActive { get; set; }
        public double DefaultRegularHours { get; set; }
        public bool IsBookableOnScaffolds { get; set; }
        public long? ScaffoldStatusId { get; set; }
        public bool RequisitionIsMandatory { get; set; }
        public int OrderId { get; set; }
    }
}
