/*
 * Gathers the readiness checks for one work package and folds them into IsReadyToSync; the worker
 * result list starts empty and callers fill it.
 */
using System.Collections.Generic;
using System.Linq;


namespace ZalreTia.CommonNoninjectables.SyncResult;

public class WorkPackageReadyToSyncValidationResult
{
	public WorkPackageReadyToSyncValidationResult(string workPackageId)
	{
		WorkPackageId = workPackageId;
		WorkerReadyToSyncValidationResults = [];
	}

	public string WorkPackageId { get; }

	/// <summary>
	/// Needs filled hours, no false in the nullable checks, and at least one worker result with
	/// every worker ready; an empty worker list gives false.
	/// </summary>
	public bool IsReadyToSync
		=> HoursAreFilled &&
				(!IsMovementReadyToSync.HasValue || IsMovementReadyToSync.Value) &&
				(!IsPieceworkSigned.HasValue || IsPieceworkSigned.Value) &&
				WorkerReadyToSyncValidationResults.Count > 0 && WorkerReadyToSyncValidationResults.All(x => x.IsReadyToSync);

	public bool HoursAreFilled { get; set; }
	/// <summary>
	/// Null means the check is not applied and does not block readiness; only an explicit false
	/// does.
	/// </summary>
	public bool? IsMovementReadyToSync { get; set; }
	public bool? IsPieceworkSigned { get; set; }

	public List<WorkerReadyToSyncValidationResult> WorkerReadyToSyncValidationResults { get; }
}
