/*
 * Maps tbDJobsites: a jobsite's label, unit settings, cost code labels and the switches that turn
 * each module on or off.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;
using System;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDJobsites")]
[Serializable]
public class JobsiteModel : BaseModel
{
	#region Properties

	/// <summary>
	/// The unit settings are nullable ints that this class does not interpret; null means no unit
	/// is stored for that measure.
	/// </summary>
	public int? TemperatureUnitType { get; set; }

	public int? LengthUnitType { get; set; }
	public int? AreaUnitType { get; set; }
	public int? VolumeUnitType { get; set; }
	public int? WeightUnitType { get; set; }
	public int? TimeStepInterval { get; set; }
	public bool IsMobilePictureManagementOn { get; set; }
	public string Label { get; set; }
	/// <summary>
	/// Each cost code has a label and a separate mandatory flag, kept as independent columns.
	/// </summary>
	public string CostCode1Label { get; set; }
	public string CostCode2Label { get; set; }
	public string CostCode3Label { get; set; }
	public bool IsCostCode1Mandatory { get; set; }
	public bool IsCostCode2Mandatory { get; set; }
	public bool IsCostCode3Mandatory { get; set; }
	/// <summary>
	/// One bool per module; all default to false on a new instance.
	/// </summary>
	public bool IsRequisitionEnabled { get; set; }
	public bool IsLemEnabled { get; set; }
	public bool IsInspectionEnabled { get; set; }
	public bool IsPieceworkEnabled { get; set; }
	public bool IsRequestFormEnabled { get; set; }
	/// <summary>
	/// Non-nullable int, so it reads as 0 when never set, unlike the nullable TimeStepInterval.
	/// </summary>
	public int StatusProgressInterval { get; set; }

	#endregion
}
