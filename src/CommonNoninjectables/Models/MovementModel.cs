/*
 * Maps tbDMovements: one movement with its date, type, from and to endpoints, references and sync
 * flag.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDMovements")]
public class MovementModel : BaseModel
{
	#region Properties

	/// <summary>
	/// Kept as a string rather than a DateTime, so its format is whatever the writer stored.
	/// </summary>
	public string Date { get; set; }

	public string MovementTypeId { get; set; }

	public string Comment { get; set; }

	public bool IsReadyToSync { get; set; }

	/// <summary>
	/// Each endpoint kind has its own nullable string id column for the from side and the to side.
	/// </summary>
	public string YardFromId { get; set; }

	public string ScaffoldFromId { get; set; }

	public string YardToId { get; set; }

	public string ScaffoldToId { get; set; }

	public string RequisitionFromId { get; set; }

	public string RequisitionToId { get; set; }

	public string WorkPackageId { get; set; }

	public string SupplierFromId { get; set; }

	public string SupplierToId { get; set; }

	public string DeliveryNumber { get; set; }
	public string PONumber { get; set; }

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
