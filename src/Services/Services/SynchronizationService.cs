/*
 * Finds out how many items of each upload kind are waiting on the device. It asks the lem manager,
 * the movement, inspection, request and work-log data services, and the picture upload service.
 * The summary awaits each count in turn, in the order written, between the logger's Start and End
 * calls. The IsAny methods answer the same question for one kind at a time, either as a count
 * above zero or through a dedicated check.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services;

/// <summary>
/// Counts what the device holds that the server has not received yet.
/// </summary>
public class SynchronizationService : ISynchronizationService
{
    private readonly ILoggerManager _loggerManager;
    private readonly ILemManager _lemManager;
    private readonly IMovementDataService _movementDataService;
    private readonly IInspectionDataService _inspectionDataService;
    private readonly IRequestDataService _requestDataService;
    private readonly IScaffoldWorkLogDataService _scaffoldWorkLogDataService;
    private readonly IPicturesUploadSyncService _picturesUploadSyncService;

    public SynchronizationService(ILoggerManager loggerManager, ILemManager lemManager, IMovementDataService movementDataService,
        IInspectionDataService inspectionDataService, IRequestDataService requestDataService,
        IScaffoldWorkLogDataService scaffoldWorkLogDataService, IPicturesUploadSyncService picturesUploadSyncService)
    {
        _loggerManager = loggerManager;
        _lemManager = lemManager;
        _movementDataService = movementDataService;
        _inspectionDataService = inspectionDataService;
        _requestDataService = requestDataService;
        _scaffoldWorkLogDataService = scaffoldWorkLogDataService;
        _picturesUploadSyncService = picturesUploadSyncService;
    }

    /// <summary>
    /// Keyed by UnsyncItemType, all six (the settings keep a summary of six only).
    /// </summary>
    public async Task<Dictionary<int, int>> GetUnsynchronizedItemsSummary()
    {
        _loggerManager.Start();
        // Keys are the enum values cast to int. Lems and movements are counted with localOnly set,
        // inspections use their own local-only count, and requests and work logs are counted with
        // no filter argument.
        var summary = new Dictionary<int, int>
        {
            [(int)UnsyncItemType.Lems] = await _lemManager.Count(localOnly: true),
            [(int)UnsyncItemType.Movements] = await _movementDataService.Count(localOnly: true),
            [(int)UnsyncItemType.Inspections] = await _inspectionDataService.LocalOnlyCount(),
            [(int)UnsyncItemType.Requests] = await _requestDataService.Count(),
            [(int)UnsyncItemType.LogSync] = await _scaffoldWorkLogDataService.Count(),
            [(int)UnsyncItemType.Pictures] = await _picturesUploadSyncService.PicturesToUploadCount()
        };
        _loggerManager.End();
        return summary;
    }

    /// <summary>
    /// Pictures and inspections ask their services directly instead of comparing a count with zero.
    /// </summary>
    public Task<bool> IsAnyPictureToUpload() => _picturesUploadSyncService.AnyPictureToUpload();

    /// <summary>
    /// These two pass localOnly, matching the counts used for the summary, so a true here agrees
    /// with a non-zero summary entry.
    /// </summary>
    public async Task<bool> IsAnyLemToUpload() => await _lemManager.Count(localOnly: true) > 0;

    public async Task<bool> IsAnyMovementToUpload() => await _movementDataService.Count(localOnly: true) > 0;

    public Task<bool> IsAnyInspectionToUpload() => _inspectionDataService.IsAnyToUpload();

    public async Task<bool> IsAnyRequestToUpload() => await _requestDataService.Count() > 0;

    public async Task<bool> IsAnyScaffoldWorkLogToUpload() => await _scaffoldWorkLogDataService.Count() > 0;
}
