/*
 * Maps tbDModBuildDismantleRatio: a labeled ModValue for a jobsite with an active flag, Label
 * fulfilling ILabeledBaseModel.
 */
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDModBuildDismantleRatio")]
public class ModBuildDismantleRatioModel : BaseModel, ILabeledBaseModel
{
	#region Properties

	public string Label { get; set; }

	public double ModValue { get; set; }

	public string JobsiteId { get; set; }

	public bool IsActive { get; set; }

	#endregion
}
