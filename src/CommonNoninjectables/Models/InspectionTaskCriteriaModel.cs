/*
 * Maps tbDInspectionTaskCriteria: the state and comment recorded for one criterion within an
 * inspection task.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDInspectionTaskCriteria")]
public class InspectionTaskCriteriaModel : BaseModel
{
	#region Properties

	public string InspectionTaskId { get; set; }

	public string InspectionCriteriaByJobsiteId { get; set; }

	public int? CriteriaState { get; set; }

	public string Comment { get; set; }

	public bool IsActive { get; set; }

	/// <summary>
	/// Not a column; true when Id is null or starts with an underscore, so "_5" counts as local and
	/// "5" does not.
	/// </summary>
	[Ignore]
	public bool IsLocalOnly => Id is null || Id.StartsWith("_");

	#endregion
}
