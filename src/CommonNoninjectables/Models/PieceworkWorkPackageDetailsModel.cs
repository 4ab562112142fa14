/*
 * Maps tbDPieceworkWorkPackageDetails: a double quantity of one piecework accessory within a
 * piecework work package.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDPieceworkWorkPackageDetails")]
public class PieceworkWorkPackageDetailsModel : BaseModel
{
	#region Properties

	public string PieceworkWorkPackageId { get; set; }
	public string PieceworkAccessoryId { get; set; }
	public double Quantity { get; set; }

	/// <summary>
	/// Computed, not stored: true for a null Id or one starting with "_".
	/// </summary>
	[Ignore]
	public bool IsLocalOnly => Id is null || Id.StartsWith("_");

	#endregion
}
