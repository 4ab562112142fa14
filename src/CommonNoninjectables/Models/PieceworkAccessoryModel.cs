/*
 * Maps tbDPieceworkAccessory: a labeled accessory with abbreviation, article number and active
 * flag.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDPieceworkAccessory")]
public class PieceworkAccessoryModel : BaseModel
{
	#region Properties

	public string Label { get; set; }

	public string Abbreviation { get; set; }

	/// <summary>
	/// An int, unlike the string ids used elsewhere in these models.
	/// </summary>
	public int MeasureUnitId { get; set; }

	public bool IsActive { get; set; }

	public string ArticleNumber { get; set; }

	#endregion
}
