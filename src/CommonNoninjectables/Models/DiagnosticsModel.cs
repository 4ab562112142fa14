/*
 * Maps the Diagnostics table, which holds a single CheckNewDataTiming value stored as a double.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("Diagnostics")]
public class DiagnosticsModel : BaseModel
{
	#region Properties

	public double CheckNewDataTiming { get; set; }

	#endregion
}
