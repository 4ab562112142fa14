/*
 * Switches the app to another jobsite. Each jobsite has its own SQLite database file "{id}.db3"
 * and a settings snapshot "{id}.json" that is swapped with the live settings file. ReSetUpAsync
 * stores the new id, swaps the settings through SetUpSettings, resets the SQLite connection pool
 * and sets the current user. For a jobsite with no local database it also creates the database and
 * downloads default translations and the user, which needs the network. On failure it restores the
 * previous id and settings, deletes the new jobsite's files and shows a translated popup; a
 * user-name-changed message is sent at the end.
 */
using SQLite;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Forms.Services;
using ZalreTia.Interfaces.Consts;

namespace ZalreTia.Services.Services
{
    public class JobsiteChangeService : IJobsiteChangeService
    {
        private IAppSettingsHelper _appSettingsHelper;
        private IConstService _consts;
        private readonly IContinuationHelper _continuationHelper;
        private readonly IDefaultTranslationSyncService _defaultTranslationSync;
        private readonly IAppSettingsHelper _appSettings;
        private readonly IUserSyncService _userSync;
        private readonly IUserManager _userManager;
        private readonly IJobsitesInfoHelper _jobsiteInfoHelper;
        private readonly IMessagingHelper _messagingHelper;
        private readonly IFileHelper _fileHelper;
        private readonly ILoggerManager _loggerManager;
        private readonly ITranslationService _translationService;
        private readonly IPopupHelper _popupHelper;

        public JobsiteChangeService(
            IAppSettingsHelper appSettingsHelper,
            IConstService consts,
            IContinuationHelper continuationHelper,
            IAppSettingsHelper appSettings,
            IUserSyncService userSync,
            IUserManager userManager,
            IMessagingHelper messagingHelper,
            IDefaultTranslationSyncService defaultTranslationSync,
            IFileHelper fileHelper,
            IJobsitesInfoHelper jobsiteInfoHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IPopupHelper popupHelper)
        {
            _appSettingsHelper = appSettingsHelper;
            _consts = consts;
            _continuationHelper = continuationHelper;
            _appSettings = appSettings;
            _userSync = userSync;
            _userManager = userManager;
            _messagingHelper = messagingHelper;
            _defaultTranslationSync = defaultTranslationSync;
            _fileHelper = fileHelper;
            _jobsiteInfoHelper = jobsiteInfoHelper;
            _loggerManager = loggerManager;
            _translationService = translationService;
            _popupHelper = popupHelper;
        }

        public async Task ReSetUpAsync(string newJobsiteId)
        {
            _loggerManager.Start();

            // The previous id is read before it is overwritten, because SetUpSettings saves the
            // live settings under it and the catch block restores it.
            string prevJobsiteId = _jobsiteInfoHelper.GetCurrentJobsiteId();
            _jobsiteInfoHelper.SaveCurrentJobsiteId(newJobsiteId);

            // A local database already exists, so nothing needs to be downloaded and the switch
            // only swaps settings and the user.
            if (_fileHelper.CheckLocalDbExists($"{newJobsiteId}.db3"))
            {
                SetUpSettings(prevJobsiteId, newJobsiteId);
                // ResetPool closes the pooled connections, so later connections open against the
                // new jobsite's database instead of reusing handles to the old one.
                SQLiteAsyncConnection.ResetPool();
                await _userManager.SetCurrentUserAsync();
            }
            else
            {
                try
                {
                    SetUpSettings(prevJobsiteId, newJobsiteId);
                    SQLiteAsyncConnection.ResetPool();
                    RepositoryInitializer.InitializeDatabase(newJobsiteId);
                    // ContinueOnErrorAsync reports the outcome as an OperationResult instead of
                    // throwing; the culture is read after SetUpSettings, so it comes from the new
                    // jobsite's settings.
                    OperationResult translationResult = await _continuationHelper.ContinueOnErrorAsync(async () => await _defaultTranslationSync.DownloadDefaultTranslationAsync(_appSettings.GetAppSettingOrDefault(_consts.AppSettings.CURRENT_CULTURE)));
                    // A NetworkException, a cancellation or a timeout counts as being offline and
                    // aborts the switch; any other error lets it continue to the user download.
                    if (translationResult.Exception is NetworkException || translationResult.ErrorCode is ErrorCode.OperationCancelled or ErrorCode.Timeout)
                    {
                        // The new jobsite's partly created files are removed before throwing; the
                        // catch block removes them again.
                        _fileHelper.RemoveAllFilesForJobsite(newJobsiteId);

                        throw new NetworkException("Failed DownloadDefaultTranslationAsync, app has to be online while changing to a new jobsite.");
                    }

                    OperationResult userResult = await _continuationHelper.ContinueOnErrorAsync(_userSync.DownloadUserAsync);
                    if (userResult.Exception is NetworkException || userResult.ErrorCode is ErrorCode.OperationCancelled or ErrorCode.Timeout)
                    {
                        _fileHelper.RemoveAllFilesForJobsite(newJobsiteId);

                        throw new NetworkException("Failed DownloadUserAsync, app has to be online while changing to a new jobsite.");
                    }

                    await _userManager.SetCurrentUserAsync();
                }
                catch (Exception ex)
                {
                    // Rolls back to the state before the switch: the old id, and the old settings
                    // snapshot written by SetUpSettings, if one exists.
                    _jobsiteInfoHelper.SaveCurrentJobsiteId(prevJobsiteId);
                    if (_fileHelper.FileExists($"{prevJobsiteId}.json"))
                    {
                        _fileHelper.CopyFileWithOverwriting($"{prevJobsiteId}.json", _appSettings.SettingsFileName);
                    }
                    _fileHelper.RemoveAllFilesForJobsite(newJobsiteId);

                    _loggerManager.Warning(ex.Message);

                    string popupTitle = _translationService.GetText("group:Mobile_Messages;key:Message_FailedOperationTitle_FailedOperation");
                    // For errors other than NetworkException the popup shows only the title with
                    // an empty message.
                    string popupMessage = string.Empty;
                    if (ex is NetworkException)
                    {
                        popupMessage = _translationService.GetText("group:Mobile_Main;key:Message_NoNetwork");
                    }

                    string failOperationTitle = _translationService.GetText("group:Mobile_Messages;key:Message_FailedOperation_FailedOperation_OK");
                    await _popupHelper.ShowMessageAsync(popupTitle, popupMessage, failOperationTitle);
                }
            }

            // Reached after the existing-database branch and after a handled failure alike.
            _messagingHelper.SendMessage<JobsiteChangeService>(this, MessagesTypes.UserNameChanged);

            _loggerManager.End();
        }


        /// <summary>
        /// Switching from jobsite A to B copies the live settings to "A.json", then copies "B.json"
        /// over the live settings if it exists; otherwise it clears the jobsite-specific keys so
        /// A's values don't carry over to B.
        /// </summary>
        public void SetUpSettings(string prevJobsiteId, string newJobsiteId)
        {
            _loggerManager.Start();

            // An empty previous id, as on the first jobsite, means there is no snapshot to save.
            if (!string.IsNullOrEmpty(prevJobsiteId))
            {
                _fileHelper.CopyFileWithOverwriting(_appSettings.SettingsFileName, $"{prevJobsiteId}.json");
            }
            if (_fileHelper.FileExists($"{newJobsiteId}.json"))
            {
                _fileHelper.CopyFileWithOverwriting($"{newJobsiteId}.json", _appSettings.SettingsFileName);
            }
            else
            {
                // Clears the last ids, sync dates, unsynced-items summary, first-download flag,
                // current jobsite and current user, leaving the other settings in place.
                _appSettingsHelper.ClearSetting(_consts.AppSettings.LAST_LEM_ID);
                _appSettingsHelper.ClearSetting(_consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS);
                _appSettingsHelper.ClearSetting(_consts.AppSettings.UNSYNC_ITEMS_SUMMARY);
                _appSettingsHelper.ClearSetting(_consts.AppSettings.INSPECTION_SYNC_DATE_UTC_TICKS);
                _appSettingsHelper.ClearSetting(_consts.AppSettings.IS_FIRST_DOWNLOAD);
                _appSettingsHelper.ClearSetting(_consts.AppSettings.CURRENT_JOBSITE_MODEL);
                _appSettingsHelper.ClearSetting(_consts.AppSettings.CURRENT_USER);
                _appSettingsHelper.ClearSetting(_consts.AppSettings.LAST_LOGGED_IN_USER_ID);
            }

            _loggerManager.End();
        }

        public void CleanUpAllFileReferencesForUnregistredJobsites(string jobsiteId)
        {
            _fileHelper.RemoveAllFilesForJobsite(jobsiteId);
        }
    }
}
