/*
 * Maps tbDPieceworkWorkPackage: a piecework entry for a work package with an int label.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDPieceworkWorkPackage")]
public class PieceworkWorkPackageModel : BaseModel
{
	#region Properties

	public string WorkPackageId { get; set; }

	public int Label { get; set; }

	/// <summary>
	/// Stored as an int rather than a bool and set to 0 on every new instance.
	/// </summary>
	public int MaterialBookingIsApplied { get; set; } = 0;

	/// <summary>
	/// Ignored by the SQLite mapping, so it exists only in memory.
	/// </summary>
	[Ignore]
	public string MobileId { get; set; }

	/// <summary>
	/// Computed, not stored: true for a null Id or one starting with "_".
	/// </summary>
	[Ignore]
	public bool IsLocalOnly => Id is null || Id.StartsWith("_");

	#endregion
}
