/*
 * Link row in tbLPieceworkCountsheetGroupPieceworkAccessory placing a piecework accessory inside a
 * countsheet group at a given Order.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbLPieceworkCountsheetGroupPieceworkAccessory")]
public class PieceworkCountsheetGroupPieceworkAccessoryModel : BaseModel
{
	#region Properties

	public string PieceworkCountsheetGroupId { get; set; }
	public string PieceworkAccessoryId { get; set; }
	public int Order { get; set; }

	#endregion
}
