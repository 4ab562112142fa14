/*
 * Message identifiers for events such as selection, signing, sync start and cleared time fields.
 * Values follow declaration order from zero, and this enum and MessagesTypes differ in membership,
 * so the same name can have a different number in each.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum Messages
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
    
    /// <summary>
    /// Absent from MessagesTypes, so from here on each shared name is one higher here:
    /// SetupMainPage is 11 here and 10 there.
    /// </summary>
    WorkerHoursPageEntered,

    SetupMainPage,

    /// <summary>
    /// Also absent from MessagesTypes, which widens the gap to two: Register is 13 here and 11
    /// there.
    /// </summary>
    UpdatePrivacyPolicy,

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
}
