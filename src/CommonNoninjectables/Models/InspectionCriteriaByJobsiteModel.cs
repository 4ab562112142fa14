/*
 * Maps tbDInspectionCriteriaByJobsite: one inspection criterion for a jobsite, with text, ordering
 * and default settings.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDInspectionCriteriaByJobsite")]
public class InspectionCriteriaByJobsiteModel : BaseModel
{
	#region Properties

	public string JobsiteId { get; set; }

	public string CriteriaText { get; set; }

	public string Description { get; set; }

	/// <summary>
	/// Nullable, so null means no default state is stored, which is different from a state of 0.
	/// </summary>
	public int? DefaultCriteriaState { get; set; }

	public bool IsDefaultActive { get; set; }

	/// <summary>
	/// Non-nullable, so criteria that never set it all share the value 0.
	/// </summary>
	public int Order { get; set; }

	public bool IsActive { get; set; }

	#endregion
}
