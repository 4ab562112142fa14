/*
 * Maps tbDCountsheetGroup: a labeled group whose GroupOrder value positions it among other groups.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDCountsheetGroup")]
public class CountsheetGroupModel : BaseModel
{
	public string Label { get; set; }

	public int GroupOrder { get; set; }
}
