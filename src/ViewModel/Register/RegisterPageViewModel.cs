/*
 * Runs the device registration screen: the user enters a registration id and password, the id is
 * inserted into a configured URL template that is checked and stored as the server URL, and the
 * password registers the device at the backend together with device metadata. After that, the
 * jobsites available to the user are fetched. With exactly one jobsite the flow continues
 * directly: the jobsite is stored, its database is initialised, languages are loaded, the register
 * code is saved and users are downloaded. With several jobsites it navigates to a jobsite choice
 * page, and a later OnAppearing resumes from a choice recorded in settings. IsUpdating,
 * ConnectionStatusInfo, ShowRetry and RegisterButtonIsVisible are shared UI state that every step
 * updates, and each change of IsUpdating also toggles the screen keep-on flag.
 */
#region

using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Forms.Services;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Input;

#endregion

namespace ZalreTia.ViewModel.Register;

/// <summary>
/// Navigation, commands, popups, messaging, logging, translation and operation wrappers go to
/// PageViewModel through the base constructor; the remaining services are kept in the fields below.
/// </summary>
public class RegisterPageViewModel : PageViewModel
{
    private readonly IUserManager _userManager;
    private readonly IUserSyncService _userSync;
    private readonly ITranslationDataService _translationDataService;
    private readonly IDefaultTranslationSyncService _defaultTranslationSync;
    private readonly IRegisterDeviceService _registerDeviceService;
    private readonly IAppSettingsHelper _appSettings;
    private readonly IDeviceHelper _deviceHelper;
    private readonly IContinuationHelper _continuationHelper;
    private readonly IConstService _consts;
    private readonly INetworkValidationHelper _networkValidationHelper;
    private readonly IApplicationVersion _applicationVersion;
    private readonly IAppService _appService;
    private readonly ISessionService _sessionService;
    private readonly IJobsitesInfoHelper _jobsitesInfoHelper;
    private string _appNameAndVersion;
    private string _registerPassword;
    private string _registerId;
    private bool _showRetry;
    private string _connectionStatusInfo;
    private bool _isUpdating;
    private bool _isFirstLoginAppearance = true;
    private bool _isNoValidUrl;
    private bool _registerButtonIsVisible;
    /// <summary>
    /// Set once per appearance from ScreenSize in OnAppearing and only readable by the view.
    /// </summary>
    private Thickness _topMargin;
    /// <summary>
    /// Both commands are created lazily on first access and then cached, so a binding always gets
    /// the same instance.
    /// </summary>
    private ICommand _retryCommand;
    private ICommand _registerCommand;

    public RegisterPageViewModel(
        INavigationService navigationService,
        IUserManager userManager,
        ICommandFactory commandFactory,
        IPopupHelper popupHelper,
        IMessagingHelper messagingHelper,
        ILoggerManager loggerManager,
        IUserSyncService userSync,
        IOperationHelper operation,
        IAppSettingsHelper appSettings,
        IDeviceHelper deviceHelper,
        ITranslationService translationService,
        IDefaultTranslationSyncService defaultTranslationSync,
        ITranslationDataService translationDataService,
        IContinuationHelper continuationHelper,
        IConstService consts,
        IRegisterDeviceService registerDeviceService,
        INetworkValidationHelper networkValidationHelper,
        IApplicationVersion applicationVersion,
        IAppService appService,
        ISessionService sessionService,
        IJobsitesInfoHelper jobsitesInfoHelper)
        : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
    {
        _userManager = userManager;
        _appSettings = appSettings;
        _deviceHelper = deviceHelper;
        _defaultTranslationSync = defaultTranslationSync;
        _translationDataService = translationDataService;
        _continuationHelper = continuationHelper;
        _consts = consts;
        _registerDeviceService = registerDeviceService;
        _networkValidationHelper = networkValidationHelper;
        _applicationVersion = applicationVersion;
        _appService = appService;
        _sessionService = sessionService;
        _userSync = userSync;

        // The view model listens to its own notifications so that every IsUpdating notification
        // reaches the device helper without each setter call doing it.
        PropertyChanged += OnPropertyChanged;
        _jobsitesInfoHelper = jobsitesInfoHelper;
    }
    private void OnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(IsUpdating))
        {
            _deviceHelper.KeepScreenOn(IsUpdating);
        }
    }

    /// <summary>
    /// Holds a negative top offset of ScreenSize / 1.4; for example, a ScreenSize of 700 gives a
    /// top margin of -500.
    /// </summary>
    public Thickness TopMargin {
        get => _topMargin;
        private set => SetProperty(ref _topMargin, value);
    }

    public string AppNameAndVersion
    {
        get => _appNameAndVersion;
        set => SetProperty(ref _appNameAndVersion, value);
    }

    /// <summary>
    /// Joins id and password with a slash, for example id "abc" and password "123" give "abc/123";
    /// it is only stored after a jobsite has been set up.
    /// </summary>
    private string RegisterCode => $"{RegisterId}/{RegisterPassword}";

    public string RegisterId
    {
        get => _registerId;
        set => SetProperty(ref _registerId, value);
    }

    public string RegisterPassword
    {
        get => _registerPassword;
        set => SetProperty(ref _registerPassword, value);
    }

    public bool IsUpdating
    {
        get => _isUpdating;
        set => SetProperty(ref _isUpdating, value);
    }

    /// <summary>
    /// Read live from the user manager rather than cached, so bindings see a change only when a
    /// notification for this name is raised, as SaveRegisterCodeInAppSettings does.
    /// </summary>
    public bool IsRegisterCodeProvided => _userManager.IsRegisterCodeProvided;

    public bool RegisterButtonIsVisible
    {
        get => _registerButtonIsVisible;
        set => SetProperty(ref _registerButtonIsVisible, value);
    }

    public bool IsNoValidUrl
    {
        get => _isNoValidUrl;
        set => SetProperty(ref _isNoValidUrl, value);
    }

    public bool ShowRetry
    {
        get => _showRetry;
        set => SetProperty(ref _showRetry, value);
    }

    public string ConnectionStatusInfo
    {
        get => _connectionStatusInfo;
        set => SetProperty(ref _connectionStatusInfo, value);
    }

    /// <summary>
    /// Retry repeats only the user download, not the URL check or the backend registration; both
    /// commands run through Operation.UserActionAsync.
    /// </summary>
    public ICommand RetryCommand =>
        _retryCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(UpdateUsers));
    public ICommand RegisterCommand =>
        _registerCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(RegisterAndUpdateUsers));

    public override void OnAppearing()
    {
        _loggerManager.Start();
        Operation.ExecAsync(async () =>
        {
            base.OnAppearing();
            // A session token is created before any registration or sync call runs on this
            // appearance.
            _sessionService.CreateToken();
            // The register button is hidden whenever a register code is already stored.
            RegisterButtonIsVisible = !IsRegisterCodeProvided;
            string versionInformation = _applicationVersion.GetVersion();
            AppNameAndVersion = TranslationService.GetText("group:Mobile_Main;key:LoginPage_Version") + " " + versionInformation;
            _appSettings.SaveAppSetting(_consts.AppSettings.APP_VERSION, versionInformation);

            TopMargin = new Thickness(0, ScreenSize / (-1.4), 0, 0);

            // On a simulator the device helper is asked to close the application.
            if (_deviceHelper.IsSimulator)
            {
                _deviceHelper.CloseApplication();
            }

            ConnectionStatusInfo = string.Empty;
            // Resetting IsUpdating here also switches the screen keep-on off through the
            // PropertyChanged handler.
            IsUpdating = false;

            // Besides returning the result, CheckUrlIsSet raises IsNoValidUrl when no server URL
            // is stored.
            bool urlIsSet = CheckUrlIsSet();
            string urlPart = _appSettings.GetAppSettingOrDefault<string>(_consts.AppSettings.JOBSITE_CHOICE_AT_REGISTRATION_IN_PROCESS);

            // Resumes a registration only when a server URL exists, a jobsite choice is pending in
            // settings and the registration process is not yet marked successful.
            if (urlIsSet && !string.IsNullOrEmpty(urlPart) && !_appSettings.IsRegistrationProcessSuccess())
            {
                // The pending choice is cleared before resuming, so a failure in the resumed steps
                // does not trigger another automatic resume on the next appearance.
                _appSettings.ClearSetting(_consts.AppSettings.JOBSITE_CHOICE_AT_REGISTRATION_IN_PROCESS);
                await RegisterAfterJobsiteIsSet(urlPart);
            }
            
            // Only an explicit true from the navigation bucket starts registration; a missing
            // value or false leaves the page waiting for input.
            bool? policyAccepted = NavigationService.TakeFromBucket<bool?>(BucketItem.PolicyAccepted, this);
            if (policyAccepted.HasValue && policyAccepted.Value)
            {
                await RegisterAndUpdateUsers();
            }
            _isFirstLoginAppearance = false;
        });
        _loggerManager.End();
    }

    /// <summary>
    /// Leaving the page cancels any running translation and user sync and resets the busy and retry
    /// state, which also releases the screen keep-on.
    /// </summary>
    public override void OnDisappearing()
    {
        _loggerManager.Start();
        base.OnDisappearing();

        _defaultTranslationSync.Cancel();
        _userSync.Cancel();

        IsUpdating = false;
        ShowRetry = false;
        _loggerManager.End();
    }

    /// <summary>
    /// Replaces the base back handling with an already completed task, so the back button does
    /// nothing on this page.
    /// </summary>
    public override Task OnBackButton()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns false without any message for a null, empty or whitespace-only part and for a URL
    /// that fails validation; IsNoValidUrl is cleared only on success.
    /// </summary>
    private async Task<bool> StoreUrlInSettings(string urlPart)
    {
        _loggerManager.Start();
        if (!string.IsNullOrEmpty(urlPart))
        {
            urlPart = urlPart.Trim();
        }
        if (string.IsNullOrEmpty(urlPart))
        {
            _loggerManager.End();
            return false;
        }
        string url = Regex.Replace(_consts.GlobalConfig.AZURE_URL, @"\{.*\}", urlPart);
        if (await _networkValidationHelper.IsUrlValid(url))
        {
            _appSettings.SaveAppSetting(_consts.AppSettings.SERVER_URL, url);
            IsNoValidUrl = false;
            _loggerManager.End();
            return true;
        }
        _loggerManager.End();
        return false;
    }

    /// <summary>
    /// Decides from the presence of the stored server URL alone; the URL's contents are not checked
    /// again here.
    /// </summary>
    private bool CheckUrlIsSet()
    {
        if (!_appSettings.AppSettingExists(_consts.AppSettings.SERVER_URL))
        {
            IsNoValidUrl = true;
            return false;
        }
        return true;
    }

    /// <summary>
    /// A null culture is passed through unchanged to both the check and the download, so the data
    /// service decides which language that means.
    /// </summary>
    private async Task InsertDefaultLanguage(string? culture = null)
    {
        _loggerManager.Start();
        IsUpdating = true;
        if (!await _translationDataService.IsDefaultLanguageDownloaded(culture))
        {
            ConnectionStatusInfo = TranslationService.GetText("group:Mobile_Main;key:LoginPage_SynchronizingDefaultLanguage");
            OperationResult operationResult = await _continuationHelper.ContinueOnErrorAsync(async () =>
            {
                await _defaultTranslationSync.DownloadDefaultTranslationAsync(culture);
            });
            // Only network exceptions, cancellation and timeout produce the popup; other failed
            // results fall through and just clear the status text.
            if (operationResult.Exception is NetworkException || operationResult.ErrorCode == ErrorCode.OperationCancelled || operationResult.ErrorCode == ErrorCode.Timeout)
            {
                ShowRetry = false;
                ConnectionStatusInfo = TranslationService.GetText("group:Mobile_Main;key:LoginPage_Message_LanguageInitialisationCheckNetwork");
                IsUpdating = false;
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Messages;key:Message_FailedOperationTitle_FailedOperation"), TranslationService.GetText("group:Mobile_Messages;key:LoginPage_Message_LanguageInitialisationCheckNetwork"), TranslationService.GetText("group:Mobile_Messages;key:Message_FailedOperation_FailedOperation_OK"));
            }
        }
        // Reached on every path, including after the popup, so the status line never keeps the
        // synchronising text.
        ConnectionStatusInfo = string.Empty;
        IsUpdating = false;
        _loggerManager.End();
    }

    private async Task InitLanguage()
    {
        _loggerManager.Start();
        await TranslationService.InitCulture();

        // Every page view model on the navigation stack is notified after the culture changes, so
        // pages that already exist refresh their translated text.
        foreach (PageViewModel item in NavigationService.GetPageViewModelStack())
        {
            item.OnTranslationsChanged();
        }
        _loggerManager.End();
    }

    /// <summary>
    /// Follows a fixed order: validate input, store the server URL, register at the backend once,
    /// fetch the jobsites, then continue with one jobsite or navigate to the choice page.
    /// </summary>
    private async Task RegisterAndUpdateUsers()
    {
        _loggerManager.Start();
        IsUpdating = true;
        RegisterButtonIsVisible = false;

        // A missing id or password shows a validation popup and restores the button without any
        // network call.
        if (string.IsNullOrEmpty(RegisterId) || string.IsNullOrEmpty(RegisterPassword))
        {
            await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Messages;key:Message_PassCodeValidationTitle_Validation"), TranslationService.GetText("group:Mobile_Messages;key:Message_PassCodeValidationMessage_MissingRegistrationInfo"), TranslationService.GetText("group:Mobile_Messages;key:Message_PassCodeValidation_OK"));
            RegisterButtonIsVisible = !IsRegisterCodeProvided;
            IsUpdating = false;
            return;
        }
        // The registration id, not the password, supplies the server URL part.
        bool success = await StoreUrlInSettings(RegisterId);
        IsUpdating = false;

        if (!success)
        {
            RegisterButtonIsVisible = !IsRegisterCodeProvided;
            _loggerManager.End();
            return;
        }

        // The metadata has the form "maker:model::Android:14", with an empty field between the
        // model and the platform description.
        string metadata = $"{_deviceHelper.Manufacturer}:{_deviceHelper.Model}::{_deviceHelper.Platform.GetDescription()}:{_deviceHelper.VersionString}";

        IsUpdating = true;

        // The backend registration is skipped once the success flag exists, so a later attempt
        // goes straight to the jobsite lookup.
        if(!_appSettings.AppSettingExists(_consts.AppSettings.REGISTRATION_AT_BACKEND_SUCCESS))
        {
            OperationResultStruct<bool> register = await _continuationHelper.ContinueOnErrorStructAsync<bool>(async () => await _registerDeviceService.Register(RegisterPassword, metadata));

            // A failed call and a false result are both handled as failure; WrongPassCode and
            // PassCodeExpired clear the stored code and show a message, InvalidVersion resets app
            // compatibility, and any other code changes no text.
            if (!register.Success || !register.Value)
            {
                switch (register.ErrorCode)
                {
                    case ErrorCode.WrongPassCode:
                        _appSettings.ClearRegisterCode();
                        ConnectionStatusInfo = TranslationService.GetText("group:Mobile_Main;key:LoginPage_WrongPassCode");

                        break;
                    case ErrorCode.InvalidVersion:
                        await _appService.ResetAppCompatibilityVersionChanged();

                        break;
                    case ErrorCode.PassCodeExpired:
                        _appSettings.ClearRegisterCode();
                        ConnectionStatusInfo = TranslationService.GetText("group:Mobile_Main;key:LoginPage_PassCodeExpired");

                        break;
                }

                IsUpdating = false;
                RegisterButtonIsVisible = !IsRegisterCodeProvided;
                _loggerManager.End();
                return;
            }

            // The flag value itself is not read here; only its existence is checked above.
            _appSettings.SaveAppSetting(_consts.AppSettings.REGISTRATION_AT_BACKEND_SUCCESS, "1");
        }

        OperationResult<List<JobsitesInfo>> jobsiteInfo = await _continuationHelper.ContinueOnErrorAsync<List<JobsitesInfo>>(_userSync.GetAvailableJobsiltesForUser);
        // Only a successful result with at least one jobsite continues; an empty list is handled
        // like an error.
        if(jobsiteInfo.Success && jobsiteInfo.Value.Count > 0)
        {
            List<JobsitesInfo> jobsites = jobsiteInfo.Value;
            _jobsitesInfoHelper.SaveJobsitesInfos(jobsites);

            // With more than one jobsite the choice is left to the jobsite page, and the method
            // returns without running the remaining setup.
            if(jobsites.Count > 1)
            {
                await NavigationService.GoToChangeJobsitePage();
                _loggerManager.End();
                return;
            }
            else
            {
                // A single jobsite is used directly through its Id, with no choice page.
                await RegisterAfterJobsiteIsSet(jobsites[0].Id);
            }
        }
        else
        {
            ConnectionStatusInfo = TranslationService.GetText("group:Mobile_Main;key:LoginPage_ErrorGettingJobsitesData");
        }
        
        IsUpdating = false;
        RegisterButtonIsVisible = !IsRegisterCodeProvided;
        _loggerManager.End();
    }

    /// <summary>
    /// The jobsite id is stored and its database initialised before the languages are loaded and
    /// before the register code is saved, so the code is stored only after a jobsite has been set
    /// up; the user download runs last.
    /// </summary>
    private async Task RegisterAfterJobsiteIsSet(string assignedJobsiteId)
    {
        _jobsitesInfoHelper.SaveCurrentJobsiteId(assignedJobsiteId);
        RepositoryInitializer.InitializeDatabase(assignedJobsiteId);
        await InsertDefaultLanguage();
        await InitLanguage();
        SaveRegisterCodeInAppSettings(RegisterCode);
        await UpdateUsers();
    }

    /// <summary>
    /// Shared by the retry command and the registration flow, so a retry can repeat the download
    /// without registering again.
    /// </summary>
    private async Task UpdateUsers()
    {
        _loggerManager.Start();
        IsUpdating = true;
        ConnectionStatusInfo = TranslationService.GetText("group:Mobile_Main;key:LoginPage_SynchronizingUsers");

        OperationResult result = await _continuationHelper.ContinueOnErrorAsync(_userSync.DownloadUserAsync);

        await HandleUserLoadComplete(result);
        _loggerManager.End();
    }

    /// <summary>
    /// Failed syncs turn on retry and map the error code to a status text; a successful sync marks
    /// the registration process as successful, which stops OnAppearing from resuming again.
    /// </summary>
    private async Task HandleUserLoadComplete(OperationResult syncResult)
    {
        _loggerManager.Start();
        
        if (!syncResult.Success)
        {
            ShowRetry = true;

            switch (syncResult.ErrorCode)
            {
                // All network-related, cancelled and timed-out failures share a single "server not
                // connected" message.
                case ErrorCode.NetworkNotEnabled:
                case ErrorCode.UnsuccessfulNetworkOperation:
                case ErrorCode.InternetConnectionProblem:
                case ErrorCode.ResponseTypeNotSupported:
                case ErrorCode.OperationCancelled:
                case ErrorCode.Timeout:
                    ConnectionStatusInfo = TranslationService.GetText("group:Mobile_Messages;key:Message_ServerNotConnected");
                    break;
                // Both a device that is not registered and a forbidden response clear the stored
                // register code, so the register button becomes available again once the code
                // state is refreshed.
                case ErrorCode.UserIsNotRegistered:
                    _appSettings.ClearRegisterCode();
                    ConnectionStatusInfo = TranslationService.GetText("group:Mobile_Main;key:RegisterPage_DeviceIsNotRegistered");
                    break;
                case ErrorCode.Forbidden:
                    _appSettings.ClearRegisterCode();
                    ConnectionStatusInfo = TranslationService.GetText("group:Mobile_Main;key:RegisterPage_Forbidden");
                    break;
                case ErrorCode.InvalidVersion:
                    await _appService.ResetAppCompatibilityVersionChanged();
                    break;
                default:
                    ConnectionStatusInfo = TranslationService.GetText("group:Mobile_Main;key:LoginPage_CouldNotUpdateUsers");
                    break;
            }
        }
        else
        {
            ConnectionStatusInfo = string.Empty;
            ShowRetry = false;
            _appSettings.SaveRegistrationProcessSuccess();
        }

        IsUpdating = false;
        
        // Runs whatever the sync result was, so a current user that can be set still leads into
        // the app after a failed download.
        if (await _userManager.SetCurrentUserAsync())
        {
            await Start();
        }
        _loggerManager.End();
    }

    /// <summary>
    /// Broadcasts the user name change, makes sure the current user's culture is downloaded before
    /// switching to it, then returns to the root page.
    /// </summary>
    private async Task Start()
    {
        _loggerManager.Start();
        MessagingHelper.SendMessage(this, MessagesTypes.UserNameChanged);
        await InsertDefaultLanguage(_userManager.CurrentUser.Culture);
        await ChangeCurrentLanguage(_userManager.CurrentUser!.Culture);
        await NavigationService.GoBackToRootAsync(true);
        _loggerManager.End();
    }

    private void SaveRegisterCodeInAppSettings(string registerCode)
    {
        // RegisterCode always contains the slash, so this guard fires only when another caller
        // passes an empty value.
        if (string.IsNullOrEmpty(registerCode))
        {
            throw new ArgumentException("registerCode is null or empty");
        }
        _appSettings.SaveRegisterCode(registerCode);
        // The notification is raised by hand because IsRegisterCodeProvided has no backing field
        // of its own, and the button visibility is recomputed from the new value.
        OnPropertyChanged(nameof(IsRegisterCodeProvided));
        RegisterButtonIsVisible = !IsRegisterCodeProvided;
    }
}
