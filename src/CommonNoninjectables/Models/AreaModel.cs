/*
 * Maps one row of the tbDAreas SQLite table: a labeled area linked to a project through ProjectId.
 */
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDAreas")]
public class AreaModel : BaseModel, ILabeledBaseModel
{
	#region properties

	public string Label { get; set; }

	public string ProjectId { get; set; }

	#endregion
}
