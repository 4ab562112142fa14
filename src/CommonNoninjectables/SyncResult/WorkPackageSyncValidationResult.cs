/*
 * Holds the error messages found while validating one work package and its scaffold, plus the
 * per-worker hour results.
 */
using ZalreTia.CommonNoninjectables.Interfaces;
using System.Collections.Generic;

namespace ZalreTia.CommonNoninjectables.SyncResult;

public class WorkPackageSyncValidationResult : ISyncValidationResult
{
	public string WorkPackageId { get; set; }
	public string ScaffoldLabel { get; set; }
	public string ScaffoldCurrentStatus { get; set; }
	public string StatusErrorMessage { get; set; }
	public string PercentErrorMessage { get; set; }
	public string CostCode1ErrorMessage { get; set; }
	public string CostCode2ErrorMessage { get; set; }
	public string CostCode3ErrorMessage { get; set; }
	public string WorkTypeErrorMessage { get; set; }
	public string RequisitionErrorMessage { get; set; }

	/// <summary>
	/// Has a public setter and no initializer, so it stays null until a caller assigns a list.
	/// </summary>
	public List<WorkerHoursSyncValidationResult> WorkerHoursValidationInfoList { get; set; }
}
