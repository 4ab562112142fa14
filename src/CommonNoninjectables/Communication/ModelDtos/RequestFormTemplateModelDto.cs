/*
 * Describes a request form template: label, active flag, mobile signature requirements and
 * requisition-type assignment flags.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class RequestFormTemplateModelDto : BaseModelDto
    {
        public string Label { get; set; }
        /// <summary>
        /// Separate bools, so one template can be assigned to several requisition types at once.
        /// </summary>
        public bool AssignedToRequisitionTypeErect { get; set; }
        public bool AssignedToRequisitionTypeAddOn { get; set; }
        public bool AssignedToRequisitionTypeModification { get; set; }
        public bool AssignedToRequisitionTypePartialDismantle { get; set; }
        public bool AssignedToRequisitionTypeDismantle { get; set; }
        public bool IsActive { get; set; }
        public bool MobileRequestorSignatureRequired { get; set; }
        public bool MobileApproverSignatureRequired { get; set; }
    }
}
