using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.Classes;

/// <summary>
/// Outcome of a worker's hours check: the error code and, where it has one, by how much.
/// </summary>
public class WorkerHoursTimeValidateResult
{
    public WorkerHoursTimeValidateResult(WorkerHoursTimeValidateResultCode errorCode = WorkerHoursTimeValidateResultCode.None, TimeSpan difference = default)
    {
        ErrorCode = errorCode;
        Difference = difference;
    }

    public WorkerHoursTimeValidateResultCode ErrorCode { get; }

    public TimeSpan Difference { get; }
}
