/*
 * Maps tbLDefaultMovementType, pairing a requisition type id with a movement type id and a
 * comment.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbLDefaultMovementType")]
public class DefaultMovementTypeModel : BaseModel
{
	#region Properties

	public string RequisitionTypeId { get; set; }
	public string MovementTypeId { get; set; }
	public string Comment { get; set; }

	#endregion
}
