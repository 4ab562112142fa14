/*
 * Maps tbDEstimations: a labeled estimation carrying RequisitionId and ScaffoldId strings, a
 * description and an IsSharedWithXrApp flag.
 */
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDEstimations")]
public class EstimationModel : BaseModel, ILabeledBaseModel
{
	#region Properties

	public string RequisitionId { get; set; }

	public string ScaffoldId { get; set; }

	public string Label { get; set; }

	public string Description { get; set; }

	public bool IsSharedWithXrApp { get; set; }

	#endregion
}
