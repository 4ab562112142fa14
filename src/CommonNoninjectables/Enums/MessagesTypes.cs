/*
 * Message type identifiers like Messages but without WorkerHoursPageEntered and
 * UpdatePrivacyPolicy, and with three iOS keyboard members and ChangeJobsiteResetApp added.
 * Numbers follow declaration order from zero, so a name shared with Messages need not have the
 * same value.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum MessagesTypes
{
    UserNameChanged,
    JobsiteNameSet,
    NewLemRejected,

    MenuItemSelected,
    ListItemSelected,

    PictureSelected,

    ScaffoldSelected,
    PictureToDrawSelected,

    SummaryPageShown,
    AppReset,

    SetupMainPage,
    Register,

    InspectionToSign,
    PieceworkToSign,
    LemToSign,

    ResetAppCompatibilityVersionChanged,

    StartSynchronization,
    StartDownload,

    RequestPageControlsLoaded,
    RequestTemplateIdSet,

    UpdateSaveRequestDto,
    SaveRequestDtoUpdated,

    RequestAddPictureTapped,
    
    ScaffoldDetailDownloadState,
    
    BarcodeResult,
    
    TimeRecordingOverTimeCleared,

    TimeRecordingStandardTimeCleared,

    TimeRecordingDoubleTimeCleared,

    TimeRecordingTimeToCleared,

    TimeRecordingTimeFromCleared,

    /// <summary>
    /// Members from here on exist only in this enum and are numbered 30 to 33.
    /// </summary>
    KeyBoardShowingIOS,

    KeyBoardHiddingIOS,

    KeyBoardShownIOS,
    ChangeJobsiteResetApp
}
