/*
 * Maps tbDModMobilizationDistance: a labeled ModValue for a jobsite with optional lower and upper
 * bounds.
 */
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDModMobilizationDistance")]
public class ModMobilizationDistanceModel : BaseModel, ILabeledBaseModel
{
	#region Properties

	public string Label { get; set; }
	public double ModValue { get; set; }
	public string JobsiteId { get; set; }
	public bool IsActive { get; set; }
	/// <summary>
	/// Nullable decimal bounds, while ModValue is a double; null leaves that side of the range
	/// unset.
	/// </summary>
	public decimal? LowerBoundary { get; set; }
	public decimal? UpperBoundary { get; set; }

	#endregion
}
