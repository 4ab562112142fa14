/*
 * Sync states, covering download and upload phases and outcomes for network, authentication, logs
 * and privacy policy. None is zero, and values follow declaration order, so inserting a member
 * renumbers every member after it.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum SyncState
{
    None,
    DownloadPending,
    Downloaded,
    Uploading,
    UploadLemPending,
    UploadNotLinkedMovementPending,
    UploadPicturesPending,
    CancelPending,
    Cancelled,
    Synchronized,
    SyncError,
    NoNetwork,
    Forbidden,
    CheckingInternetConnection,
    SendingLogs,
    UploadInspectionPending,
    UserAuthentication,
    UserAuthenticationFailed,
    UserIsNotRegistered,
    Timeout,
    UploadRequestPending,
    CheckPrivacyPolicy,
    PrivacyPolicyNotAccepted
}
