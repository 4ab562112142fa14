/*
 * Maps tbDModTypeOfScaffold: a labeled ModValue for a jobsite with service number, measure unit,
 * abbreviation, volume range and load class id.
 */
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDModTypeOfScaffold")]
public class ModTypeOfScaffoldModel : BaseModel, ILabeledBaseModel
{
	#region Properties

	public string Label { get; set; }
	public double ModValue { get; set; }
	public string JobsiteId { get; set; }
	public bool IsActive { get; set; }
	public string ServiceNumber { get; set; }
	public string MeasureUnit { get; set; }
	public string Abbreviation { get; set; }
	/// <summary>
	/// Nullable doubles, so either end of the volume range can be left empty independently.
	/// </summary>
	public double? VolumeFrom { get; set; }
	public double? VolumeTo { get; set; }
	public string LoadClassId { get; set; }

	#endregion
}
