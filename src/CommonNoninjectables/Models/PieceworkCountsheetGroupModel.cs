/*
 * Maps tbDPieceworkCountsheetGroup: a labeled group placed by Column and Order values.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDPieceworkCountsheetGroup")]
public class PieceworkCountsheetGroupModel : BaseModel
{
	#region Properties

	public string Label { get; set; }

	public int Column { get; set; }

	public int Order { get; set; }

	#endregion
}
