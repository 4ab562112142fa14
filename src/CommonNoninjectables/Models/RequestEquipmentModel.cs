/*
 * Link row in tbLRequestEquipment pairing an equipment id with a request id.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbLRequestEquipment")]
public class RequestEquipmentModel : BaseModel
{
	public string EquipmentId { get; set; }

	public string RequestId { get; set; }
	/// <summary>
	/// Computed, not stored: true for a null Id or one starting with "_".
	/// </summary>
	[Ignore]
	public bool IsLocalOnly => Id is null || Id.StartsWith("_");
}
