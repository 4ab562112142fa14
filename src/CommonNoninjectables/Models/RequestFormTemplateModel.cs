/*
 * Maps tbDRequestFormTemplate: a labeled template with requisition-type assignments, an active
 * flag and signature requirements.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDRequestFormTemplate")]
public class RequestFormTemplateModel : BaseModel
{
	#region Properties
	public string Label { get; set; }

	/// <summary>
	/// The five AssignedTo flags are independent, so one template can be assigned to several
	/// requisition types at once.
	/// </summary>
	public bool AssignedToRequisitionTypeErect { get; set; }

	public bool AssignedToRequisitionTypeAddOn { get; set; }

	public bool AssignedToRequisitionTypeModification { get; set; }

	public bool AssignedToRequisitionTypePartialDismantle { get; set; }

	public bool AssignedToRequisitionTypeDismantle { get; set; }

	public bool IsActive { get; set; }

	/// <summary>
	/// The requestor and approver signature requirements are separate flags.
	/// </summary>
	public bool MobileRequestorSignatureRequired { get; set; }

	public bool MobileApproverSignatureRequired { get; set; }

	#endregion
}
