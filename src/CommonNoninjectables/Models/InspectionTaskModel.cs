/*
 * Maps tbDInspectionTask: one scaffold inspection with inspector, dates, tag, comments and sync
 * flags.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDInspectionTask")]
public class InspectionTaskModel : BaseModel
{
	#region Properties

	public string ScaffoldId { get; set; }

	public string InspectorId { get; set; }

	public string InspectedBy { get; set; }

	/// <summary>
	/// Both inspection dates are kept as plain strings, not DateTime, so their format is whatever
	/// the writer stored.
	/// </summary>
	public string PlannedInspectionDate { get; set; }

	public string ActualInspectionDate { get; set; }

	public string Description { get; set; }

	public int? ScaffoldTag { get; set; }

	public bool IsActive { get; set; }

	public bool IsCreatedManually { get; set; }

	public int Label { get; set; }

	public string CommentInspector { get; set; }

	public string AdditionalInspectedBy { get; set; }

	public bool IsReadyToSync { get; set; }

	/// <summary>
	/// Ignored by the SQLite mapping, so its value lives only in memory and is lost when the row is
	/// reloaded.
	/// </summary>
	[Ignore]
	public string MobileId { get; set; }

	/// <summary>
	/// Computed, not stored: true when Id is null or begins with "_", e.g. "_abc" is local, "abc"
	/// is not.
	/// </summary>
	[Ignore]
	public bool IsLocalOnly => Id is null || Id.StartsWith("_");

	#endregion
}
