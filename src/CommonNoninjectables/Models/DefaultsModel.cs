/*
 * Maps tbDDefaults, a row of default settings keyed by JobsiteId; each id and flag below is stored
 * as its own column.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDDefaults")]
public class DefaultsModel : BaseModel
{
	#region Properties

	public string JobsiteId { get; set; }

	public bool AdditionalInspectedIsMandatory { get; set; }

	/// <summary>
	/// Counted in whole days; as a non-nullable int, a row that never set it reads back as 0.
	/// </summary>
	public int DefaultSyncDataRetentionPeriodInDays { get; set; }

	public string ModTypeOfScaffoldId { get; set; }
	public string ModBuildDismantleRatioId { get; set; }
	public bool Hoarding { get; set; }
	public bool Internal { get; set; }
	public bool ManWatchNeededForErectionAndDismantle { get; set; }
	public bool DesignNeeded { get; set; }
	public bool StructuralCalculation { get; set; }
	#endregion
}
