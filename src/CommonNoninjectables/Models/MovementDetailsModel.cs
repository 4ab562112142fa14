/*
 * Maps tbDMovementDetails, holding a movement id and a movement reason id as strings.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDMovementDetails")]
public class MovementDetailsModel : BaseModel
{
	#region

	public string MovementId { get; set; }
	public string MovementReasonId { get; set; }
	#endregion
}
