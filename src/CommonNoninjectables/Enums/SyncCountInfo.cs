namespace ZalreTia.CommonNoninjectables.Enums;

/// <summary>
/// Kinds of sync count information: LEMs, movements, inspections, requests, work logs and pictures.
/// </summary>
public enum SyncCountInfo
{
    LEMSyncCountInfo,
    MovementSyncCountInfo,
    InspectionSyncCountInfo,
    RequestSyncCountInfo,
    ScaffoldWorkLogSyncCountInfo,
    PictureSyncCountInfo
}
