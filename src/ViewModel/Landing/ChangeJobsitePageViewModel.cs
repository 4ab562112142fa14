/*
 * Builds the jobsite-selection page and records the user's choice. OnLoading first probes the
 * server. If the server answers, it fetches the user's jobsites, removes file references for
 * jobsites that are no longer returned, and saves the new list; an empty list triggers an app
 * reset. Next, from whatever list is stored locally, it builds CurrentJobsite from the stored
 * current id and puts every other jobsite into ChangeJobsites. Each entry gets an
 * unsynchronized-items text and a last-sync time. The command then saves the picked id under one
 * of two settings, depending on whether registration has finished, and navigates back.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using CommunityToolkit.Maui.Core.Extensions;

namespace ZalreTia.ViewModel.Landing;

public class ChangeJobsitePageViewModel : PageViewModel
{
    #region Private Fields

    #region Services
    /// <summary>
    /// This is used for the registration check and for saving settings. Most reads of settings go
    /// through _appSettingsHelper, which has the same interface type.
    /// </summary>
    private readonly IAppSettingsHelper _appSettings;
    private readonly IConstService _consts;
    private readonly IAppSettingsHelper _appSettingsHelper;
    private readonly IContinuationHelper _continuationHelper;
    private readonly IJobsitesInfoHelper _jobsitesInfoHelper;
    private readonly IJobsiteChangeService _jobsiteChangeService;
    private readonly IUserSyncService _userSync;
    private readonly IAppService _appService;
    private readonly ISyncWebClient _syncWebClient; 
    #endregion

    #region Commands
    private ICommand _jobsiteChangeCommand;
    #endregion

    #region Properties
    private string _databaseName;
    private string _settings;
    private ObservableCollection<ChangeJobsiteViewModel> _changeJobsites;
    private ChangeJobsiteViewModel _currentJobsite; 
    private ISynchronizationService _synchronizationService;
    #endregion

    #endregion

    #region Constructors

    public ChangeJobsitePageViewModel(INavigationService navigationService,
                                      ICommandFactory commandFactory,
                                      IPopupHelper popupHelper,
                                      IMessagingHelper messagingHelper,
                                      ILoggerManager loggerManager,
                                      ITranslationService translationService,
                                      IOperationHelper operation,
                                      IAppSettingsHelper appSettings,
                                      IConstService consts,
                                      IAppSettingsHelper appSettingsHelper,
                                      IContinuationHelper continuationHelper,
                                      IJobsitesInfoHelper jobsitesInfoHelper,
                                      IJobsiteChangeService jobsiteChangeService,
                                      ISynchronizationService synchronizationService,
                                      IUserSyncService userSync,
                                      IAppService appService,
                                      ISyncWebClient syncWebClient)
        : base(navigationService,
               commandFactory,
               popupHelper,
               messagingHelper,
               loggerManager,
               translationService,
               operation)
    {
        _appSettings = appSettings;
        _consts = consts;
        _appSettingsHelper = appSettingsHelper;
        _continuationHelper = continuationHelper;
        _jobsitesInfoHelper = jobsitesInfoHelper;
        _jobsiteChangeService = jobsiteChangeService;
        _synchronizationService = synchronizationService;
        _userSync = userSync;
        _appService = appService;
        _syncWebClient = syncWebClient;
    }

    public string DatabaseName
    {
        get => _databaseName;
        set => SetProperty(ref _databaseName, value);
    }

    public string Settings
    {
        get => _settings;
        set => SetProperty(ref _settings, value);
    }


    #endregion

    public ChangeJobsiteViewModel CurrentJobsite
    {
        get => _currentJobsite;
        set => SetProperty(ref _currentJobsite, value);
    }

    public ObservableCollection<ChangeJobsiteViewModel> ChangeJobsites
    {
        // The collection is created lazily, so bindings get an empty collection rather than null
        // before OnLoading has run.
        get => _changeJobsites ??= new ObservableCollection<ChangeJobsiteViewModel>();
        // OnLoading replaces the whole collection instead of changing it in place, so SetProperty
        // is what tells the view about the new list.
        private set => SetProperty(ref _changeJobsites, value);
    }
    #region Commands

    public ICommand JobsitesChangeCommand
    {
        get
        {
            // The command is built on first read and cached, so every later read returns the same
            // instance.
            return _jobsiteChangeCommand ??= CommandFactory.CreateCommand<ChangeJobsiteViewModel>((jobsite) =>
            {
                Operation.UserActionAsync(async () =>
                {
                    // A null selection only ends the logger scope; no setting is saved and no
                    // navigation happens.
                    if (jobsite is null)
                    {
                        _loggerManager.End();
                        return;
                    }

                    // After a finished registration, the id is stored as a pending jobsite change
                    // and the app goes back to the root page. Otherwise it is stored as the
                    // registration choice and goes back only one page. This method only records
                    // the id and navigates.
                    if (_appSettings.IsRegistrationProcessSuccess())
                    {
                        _appSettings.SaveAppSetting(_consts.AppSettings.JOBSITE_CHANGE_IN_PROCESS, jobsite.Id);
                        await NavigationService.GoBackToRootAsync(animated: true);
                        return;
                    }

                    _appSettings.SaveAppSetting(_consts.AppSettings.JOBSITE_CHOICE_AT_REGISTRATION_IN_PROCESS,
                        jobsite.Id);
                    await NavigationService.NavigateBackAsync(animated: true);
                });
            });
        }
    }

    #endregion

    public override async Task OnLoading()
    {
        // The loading flag covers just the network phase; it is cleared again before the lists are
        // built.
        IsLoadingData = true;

        // ContinueOnErrorAsync wraps the probe in an OperationResult. A failed probe skips the
        // refresh, and the page then falls back to the jobsites already stored on the device.
        OperationResult syncCheckConnectionResult = await _continuationHelper.ContinueOnErrorAsync(async () =>
        {
            await _syncWebClient.GetWithoutCancellation<CommunicationDto<bool>>(_consts.ApiEndpoints.IsServerConnectionAvailable);
        });

        if (syncCheckConnectionResult.Success)
        {
            OperationResult<List<JobsitesInfo>> jobsitesResult =
                await _continuationHelper.ContinueOnErrorAsync(_userSync.GetAvailableJobsiltesForUser);

            if (jobsitesResult.Success)
            {
                List<JobsitesInfo> newJobsiteInfos = jobsitesResult.Value;
                // The ids to delete are those stored locally but missing from the server's answer.
                // For example, old {1,2,3} and new {2,3,4} give toDelete {1}; jobsite 4 is simply
                // added by the save below.
                List<string> oldJobsiteInfoIds = _jobsitesInfoHelper.GetJobsitesInfos().Select(j => j.Id).ToList();
                List<string> toDelete = oldJobsiteInfoIds.Except(newJobsiteInfos.Select(j => j.Id)).ToList();

                foreach (string item in toDelete)
                {
                    _jobsiteChangeService.CleanUpAllFileReferencesForUnregistredJobsites(item);

                    // If the removed jobsite was the current one, its id is cleared, so the lookup
                    // below does not build CurrentJobsite from a jobsite that no longer exists.
                    if (_jobsitesInfoHelper.GetCurrentJobsiteId() == item)
                    {
                        _jobsitesInfoHelper.ClearCurrentJobsiteId();
                    }
                }

                // The new list is saved even when it is empty, which happens before the reset
                // branch.
                _jobsitesInfoHelper.SaveJobsitesInfos(newJobsiteInfos);

                if (newJobsiteInfos.Count == 0)
                {
                    // No jobsites left for the user resets the app and returns at once. The
                    // list-building steps below are skipped, and IsLoadingData is not set back
                    // here.
                    await _appService.Reset(MobileAppFactoryResetReason.UserIsNotRegistered);
                    return;
                }
            }
        }

        IsLoadingData = false;
        // The current id is parsed to an int, and JobsitesInfo ids are strings, so the matches
        // below compare against currentJobsiteId.Value.ToString(). An id of 12 matches "12" but
        // would not match "012".
        int? currentJobsiteId = _jobsitesInfoHelper.ParseCurrentJobsiteId();
        List<JobsitesInfo>? jobsitesList = _jobsitesInfoHelper.GetJobsitesInfos();

        if (currentJobsiteId != null)
        {
            // The unsynchronized summary is fetched only when a current jobsite exists. It is
            // saved through SaveUnsyncItemsSummary, which takes no jobsite id, and is used
            // directly for the current entry.
            Dictionary<int, int> jobsiteUnsyncSummary = await _synchronizationService.GetUnsynchronizedItemsSummary();

            _appSettings.SaveUnsyncItemsSummary(jobsiteUnsyncSummary);

            JobsitesInfo? currentJobsiteInfo = jobsitesList.FirstOrDefault(x => x.Id == currentJobsiteId.Value.ToString());

            if (currentJobsiteInfo != null)
            {
                // The current entry takes its last-sync time from the setting read without a
                // jobsite id. If the current id is not in the stored list, CurrentJobsite is not
                // assigned and keeps whatever value it had before.
                CurrentJobsite = new ChangeJobsiteViewModel()
                {
                    Id = currentJobsiteInfo.Id,
                    IsDeleted = false,
                    Label = currentJobsiteInfo.Label,
                    UnsynchronizedItemsSummary = jobsiteUnsyncSummary,
                    SynchronizationInfo = GetSynchronizationDisplayInfo(jobsiteUnsyncSummary),
                    LastSyncDate = GetLastSyncDateTimeDisplayInfo()
                };
            }
        }

        // The current jobsite is left out of the selectable list; with no current id, every stored
        // jobsite is listed.
        IEnumerable<JobsitesInfo> availableJobsites = currentJobsiteId is null ? jobsitesList
                                         : jobsitesList.Where(x => x.Id != currentJobsiteId.Value.ToString());

        // The other jobsites use the per-jobsite summaries that were saved earlier;
        // GetUnsyncItemsSummary is called twice for each entry, once for the raw data and once for
        // the text.
        ChangeJobsites = availableJobsites
                       .Select(jobsite => new ChangeJobsiteViewModel()
                       {
                           Id = jobsite.Id,
                           Label = jobsite.Label,
                           IsDeleted = false,
                           UnsynchronizedItemsSummary = _appSettingsHelper.GetUnsyncItemsSummary(jobsite.Id),
                           SynchronizationInfo = GetSynchronizationDisplayInfo(_appSettingsHelper.GetUnsyncItemsSummary(jobsite.Id)),
                           LastSyncDate = GetLastSyncDateTimeDisplayInfo(jobsite.Id)
                       })
                       .ToObservableCollection();
    }

    /// <summary>
    /// Reads the last-sync ticks stored for the given jobsite, using the empty string as the "not
    /// set" marker.
    /// </summary>
    private string GetLastSyncDateTimeDisplayInfo(string jobsiteId)
    {
        string ticks = _appSettingsHelper.GetAppSettingOrDefaultForJobsite(
            jobsiteId,
            _consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS,
            "");

        // Workaround for old jobsites that have jobsite model but do not have scoped LAST_SYNC_DATE_UTC_TICKS value set.
        if (string.IsNullOrEmpty(ticks))
        {
            // The fallback applies only when this jobsite is the one held in the current jobsite
            // model. In that case the setting stored without a jobsite id is used; any other
            // jobsite without its own value shows no date.
            string currentJobsiteId = _appSettings
                .GetAppSettingOrDefault<JobsiteModel>(_consts.AppSettings.CURRENT_JOBSITE_MODEL, null)?.Id;

            if (!string.IsNullOrEmpty(currentJobsiteId) && currentJobsiteId == jobsiteId)
            {
                ticks = _appSettingsHelper.GetAppSettingOrDefault(
                    settingName: _consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS,
                    defaultValue: "");
            }
        }

        return FormatTicksToDisplay(ticks);
    }

    /// <summary>
    /// This variant reads only the setting stored without a jobsite id and is used for the current
    /// jobsite entry.
    /// </summary>
    private string GetLastSyncDateTimeDisplayInfo()
    {
        string ticks = _appSettingsHelper.GetAppSettingOrDefault(
            settingName: _consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS,
            defaultValue: "");

        return FormatTicksToDisplay(ticks);
    }

    /// <summary>
    /// Empty or non-numeric text gives an empty string. Otherwise the number is taken as DateTime
    /// ticks, and ToLocalTime treats the resulting Unspecified-kind value as UTC before formatting.
    /// The result is the culture's short date and short time joined by a space.
    /// </summary>
    private string FormatTicksToDisplay(string ticks)
    {
        if (!string.IsNullOrEmpty(ticks) && long.TryParse(ticks, out long ticksValue))
        {
            DateTime localDateTime = new DateTime(ticksValue).ToLocalTime();

            return localDateTime.ToShortDateString() + " " + localDateTime.ToShortTimeString();
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns one of three texts: info missing, fully synchronized, or a total followed by a
    /// breakdown by item type.
    /// </summary>
    private string GetSynchronizationDisplayInfo(Dictionary<int, int> summary)
    {
        // A null summary and an empty summary both count as missing information.
        if (summary == null || !summary.Any())
        {
            return TranslationService.GetText("group:Mobile_Main;key:ChangeJobsitePage_SynchronizationInfoIsMissing");
        }
        else if (summary.Values.All(x => x == 0))
        {
            // This branch is reached when there are entries and every count is zero.
            return TranslationService.GetText("group:Mobile_Main;key:ChangeJobsitePage_FullySynchronized");
        }
        else
        {
            string result = TranslationService.GetText("group:Mobile_Main;key:ChangeJobsitePage_UnsynchronizedItemsIncluding");
            // The total adds up every value, including keys that have no case below. For example,
            // {Lems:2, Pictures:0, Requests:1} gives "3 <text> <lems>: 2, <requests>: 1" once the
            // trailing comma is trimmed; the order follows the dictionary's enumeration.
            result = $"{summary.Sum(x => x.Value)} {result}";

            foreach (KeyValuePair<int, int> kvp in summary)
            {
                // Keys that match no case still count toward the total but add nothing to the
                // breakdown.
                switch (kvp.Key)
                {
                    case (int) UnsyncItemType.Lems:
                        string lemSummary = TranslationService.GetText("group:Mobile_Main;key:ChangeJobsitePage_UnsynchronizedItemsIncludingLems");
                        // Each case appends " label: count," only when the count is positive, so
                        // types with zero items are left out.
                        result += $"{((kvp.Value > 0) ? $" {lemSummary}: {kvp.Value}," : string.Empty)}";
                        break;
                    case (int) UnsyncItemType.Movements:
                        string movesSummary = TranslationService.GetText("group:Mobile_Main;key:ChangeJobsitePage_UnsynchronizedItemsIncludingMovements");
                        result += $"{((kvp.Value > 0) ? $" {movesSummary}: {kvp.Value}," : string.Empty)}";
                        break;
                    case (int) UnsyncItemType.Inspections:
                        string inspectionsSummary = TranslationService.GetText("group:Mobile_Main;key:ChangeJobsitePage_UnsynchronizedItemsIncludingInspections");
                        result += $"{((kvp.Value > 0) ? $" {inspectionsSummary}: {kvp.Value}," : string.Empty)}";
                        break;
                    case (int) UnsyncItemType.Requests:
                        string requestsSummary = TranslationService.GetText("group:Mobile_Main;key:ChangeJobsitePage_UnsynchronizedItemsIncludingRequests");
                        result += $"{((kvp.Value > 0) ? $" {requestsSummary}: {kvp.Value}," : string.Empty)}";
                        break;
                    case (int) UnsyncItemType.LogSync:
                        string logSyncSummary = TranslationService.GetText("group:Mobile_Main;key:ChangeJobsitePage_UnsynchronizedItemsIncludingLogSyncCount");
                        result += $"{((kvp.Value > 0) ? $" {logSyncSummary}: {kvp.Value}," : string.Empty)}";
                        break;
                    case (int) UnsyncItemType.Pictures:
                        string picturesSyncSummary = TranslationService.GetText("group:Mobile_Main;key:ChangeJobsitePage_UnsynchronizedItemsIncludingPictures");
                        result += $"{((kvp.Value > 0) ? $" {picturesSyncSummary}: {kvp.Value}," : string.Empty)}";
                        break;
                    default: break;
                }
            }

            // This removes the comma left by the last appended item. When nothing was appended,
            // there is no comma and the text stays as is.
            return result.TrimEnd(',');
        }
    }
}

/// <summary>
/// Holds one jobsite row or the current-jobsite card. The summary and text are plain
/// auto-properties that are set only in object initializers, so changing them later would not
/// notify the view.
/// </summary>
public class ChangeJobsiteViewModel : PairViewModel
{
    private string _lastSyncDate;

    public Dictionary<int, int> UnsynchronizedItemsSummary { get; set; }

    public string SynchronizationInfo { get; set; }

    /// <summary>
    /// A null summary gives false, while an empty one gives true, because All is true on an empty
    /// sequence. GetSynchronizationDisplayInfo treats that same empty case as missing information.
    /// </summary>
    public bool IsFullySynchronized =>
        UnsynchronizedItemsSummary is not null && UnsynchronizedItemsSummary.Values.All(x => x == 0);

    public string LastSyncDate
    {
         get => _lastSyncDate;
         set 
         {
            SetProperty(ref _lastSyncDate, value);
            // LastSyncDateExists is derived from LastSyncDate, so it is notified here to keep
            // date-visibility bindings up to date.
            OnPropertyChanged(nameof(LastSyncDateExists));
         }
    }

    public bool LastSyncDateExists => !string.IsNullOrEmpty(LastSyncDate);
}
