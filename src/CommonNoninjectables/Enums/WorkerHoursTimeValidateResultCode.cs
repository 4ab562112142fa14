namespace ZalreTia.CommonNoninjectables.Enums;

/// <summary>
/// Worker hours validation results: None is zero, followed by TimeFrameExceeded, TooManyHours and
/// TotalHoursOverflow.
/// </summary>
public enum WorkerHoursTimeValidateResultCode
{
    None,
    TimeFrameExceeded,
    TooManyHours,
    TotalHoursOverflow
}
