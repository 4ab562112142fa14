/*
 * Validates LEMs for sync readiness, with result types at LEM, work package and worker level. Hour
 * totals, worker time frames, piecework signatures and movements each have their own check.
 * HoursAreFilledPropertyChanged raises a standard PropertyChangedEventHandler to listeners.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.SyncResult;
using System.ComponentModel;

namespace ZalreTia.Interfaces.Services;

public interface ILemReadyToSyncValidator
{
    event PropertyChangedEventHandler HoursAreFilledPropertyChanged;
    Task<List<LemReadyToSyncValidationResult>> ValidateLems();
    Task<LemReadyToSyncValidationResult> ValidateLem(string lemId);
    bool WorkerHoursAreFilledCorrectly(string lemId);
    /// <summary>
    /// CheckHours and CheckTimeFrame each take a result object and return the same type, with
    /// totals given as decimal hours.
    /// </summary>
    WorkPackageReadyToSyncValidationResult CheckHours(WorkPackageReadyToSyncValidationResult workPackageReadyToSyncValidationResult,
        decimal totalHours);
    WorkerReadyToSyncValidationResult CheckTimeFrame(WorkerReadyToSyncValidationResult workerReadyToSyncValidationResult,
        TimeSpan? timeFrom, TimeSpan? timeTo, decimal workerTotalHours);
    Task<WorkPackageReadyToSyncValidationResult> CheckPieceworkSignature(string workPackageId);
    Task<WorkPackageReadyToSyncValidationResult> CheckMovement(string workPackageId);
    WorkerHoursTimeValidateResult WorkerHoursTimeValidate(TimeSpan? timeFrom, TimeSpan? timeTo, decimal workerTotalHours);
    /// <summary>
    /// Both bounds are nullable TimeSpan values, yet the result is a non-nullable TimeSpan.
    /// </summary>
    TimeSpan CalculateTimeFrame(TimeSpan? from, TimeSpan? to);
}
