/*
 * Maps tbDJobsiteAdditionalCondition: a labeled condition with an active flag, with Label
 * fulfilling ILabeledBaseModel.
 */
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDJobsiteAdditionalCondition")]
public class JobsiteAdditionalConditionModel : BaseModel, ILabeledBaseModel
{
	#region Properties

	public string Label { get; set; }

	public bool IsActive { get; set; }

	#endregion
}
