namespace ZalreTia.CommonNoninjectables.Enums;

/// <summary>
/// Five time recording fields, each with a matching Cleared member in Messages.
/// </summary>
public enum TimeRecordingType
{
    TimeFrom,
    TimeTo,
    StandardTime,
    OverTime,
    DoubleTime
}
