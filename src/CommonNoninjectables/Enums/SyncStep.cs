namespace ZalreTia.CommonNoninjectables.Enums;

/// <summary>
/// Steps of a sync run; ISyncProgressInfo reports one of them together with item counts.
/// </summary>
public enum SyncStep
{
    None,
    Downloading,
    DownloadFinished,
    LemUploadPending,
    NotLinkedMovementUploadPending,
    Uploading,
    UploadFinished,
    InspectionUploadPending,
    RequestUploadPending,
    ScaffoldWorkLogUploadPending
}
