/*
 * Acts as the MAUI application root and drives startup. It initializes the service locator, caches
 * the services it needs in fields, subscribes to reset, jobsite-change and setup messages, makes
 * sure an installation id exists, and then shows the landing page. SetObjects must run before the
 * cached fields are used, because the lifecycle overrides, the message handlers and
 * HandleExceptions all read them. The reset handlers clear stored settings and then close the
 * application instead of rebuilding state in place. A preference flag for being asleep is set on
 * sleep and removed on start and on resume.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Settings;
using System;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace ZalreTia
{
    public partial class App : Application
    {
        #region T4

        private IUserManager _userManager;
        private ILoggerManager _loggerManager;
        private INavigationService _navigationService;
        private IMessagingHelper _messagingHelper;
        private IDiagnosticService _diagnosticService;
        private IOperationHelper _operation;
        private IConstService _consts;
        private IAppSettingsHelper _appSettingsHelper;
        private IApplicationVersion _applicationVersion;
        private IDeviceHelper _deviceHelper;

        #endregion T4

        public App()
        {
            AppDomain.CurrentDomain.UnhandledException += HandleExceptions;
            Current.UserAppTheme = AppTheme.Light;
            SetObjects();

            // Two AppReset subscriptions are registered, one for NotifyBase senders and one for
            // SettingsPageViewModel senders, and both go to ResetApp.
            ServiceLocator.Current.GetInstance<IMessagingHelper>().Subscribe<NotifyBase>(this, MessagesTypes.AppReset, ResetApp);
            ServiceLocator.Current.GetInstance<IMessagingHelper>().Subscribe<NotifyBase, string>(this, MessagesTypes.ChangeJobsiteResetApp, ChangeJobsiteResetApp);
            ServiceLocator.Current.GetInstance<IMessagingHelper>().Subscribe<SettingsPageViewModel>(this, MessagesTypes.AppReset, ResetApp);
            ServiceLocator.Current.GetInstance<IMessagingHelper>().Subscribe<NotifyBase>(this, MessagesTypes.SetupMainPage, SetupMainPage);
            ServiceLocator.Current.GetInstance<IMessagingHelper>().Subscribe<NotifyBase>(this, MessagesTypes.ResetAppCompatibilityVersionChanged, ResetAppCompatibilityVersionChanged);

            // This runs after SetObjects because it relies on the cached _appSettingsHelper and
            // _consts.
            SetInstallationIdIfNeeded();
            InitializeComponent();

            // On a simulator the constructor asks the device helper to close the application.
            if (_deviceHelper.IsSimulator)
            {
                _deviceHelper.CloseApplication();
            }

            // Resets the stored flag for an error in the last session, so it only reflects errors
            // raised after this point.
            _diagnosticService.SetErrorOccuredDuringLastSession(false);
            SetupMainPage();
        }

        /// <summary>
        /// Called from the constructor and again on a jobsite change, so the cached fields are
        /// resolved afresh from the locator each time.
        /// </summary>
        private void SetObjects()
        {
            Locator.Init();

            // Forces the static constructor of Forms.Locator to run. The runtime runs a static
            // constructor at most once, so calling SetObjects again does not repeat it.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Forms.Locator).TypeHandle);

            _diagnosticService = ServiceLocator.Current.GetInstance<IDiagnosticService>();
            // The logger manager is initialized through the diagnostic service before
            // ILoggerManager is resolved on the next line.
            _diagnosticService.InitializeLoggerManager();

            _loggerManager = ServiceLocator.Current.GetInstance<ILoggerManager>();
            _operation = ServiceLocator.Current.GetInstance<IOperationHelper>();
            _userManager = ServiceLocator.Current.GetInstance<IUserManager>();
            _navigationService = ServiceLocator.Current.GetInstance<INavigationService>();
            _consts = ServiceLocator.Current.GetInstance<IConstService>();
            _messagingHelper = ServiceLocator.Current.GetInstance<IMessagingHelper>();
            _appSettingsHelper = ServiceLocator.Current.GetInstance<IAppSettingsHelper>();
            _applicationVersion = ServiceLocator.Current.GetInstance<IApplicationVersion>();
            _deviceHelper = ServiceLocator.Current.GetInstance<IDeviceHelper>();

            _deviceHelper.Manufacturer = DeviceInfo.Manufacturer;
            _deviceHelper.Model = DeviceInfo.Model;
            // Any runtime platform string other than "Android" is recorded as iOS.
            _deviceHelper.Platform = Microsoft.Maui.Controls.Device.RuntimePlatform == "Android" ? CommonNoninjectables.Enums.Platform.Android : CommonNoninjectables.Enums.Platform.iOS;
            _deviceHelper.VersionString = DeviceInfo.VersionString;
        }

        private void ChangeJobsiteResetApp(NotifyBase obj, string newJobsiteId)
        {
            // Refreshes the cached services, awaits re-setup for the new jobsite id and only then
            // swaps in the landing page. The whole sequence is wrapped by the operation helper
            // under this method's name.
            _operation.ExecAsync(async () =>
            {
                SetObjects();

                var changeService = ServiceLocator.Current.GetInstance<IJobsiteChangeService>();
                await changeService.ReSetUpAsync(newJobsiteId);

                SetupMainPage();
            }, nameof(ChangeJobsiteResetApp));
        }

        /// <summary>
        /// Logs the exception as fatal and then closes the application. The cast expects
        /// ExceptionObject to be an Exception.
        /// </summary>
        private void HandleExceptions(object sender, UnhandledExceptionEventArgs e)
        {
            _loggerManager.Fatal((Exception)e.ExceptionObject, ">>>>>>> UnhandledException  <<<<<<");
            ServiceLocator.Current.GetInstance<IDeviceHelper>().CloseApplication();
        }

        protected override void OnStart()
        {
            // Removes an asleep flag that may be left over from a previous session.
            if (Preferences.ContainsKey(_consts.APP_IS_ASLEEP))
            {
                Preferences.Remove(_consts.APP_IS_ASLEEP);
            }
        }

        // Handle when your app sleeps
        protected override void OnSleep()
        {
            _loggerManager.Info("", "OnSleep");

            // The flag is written only when it is absent, so repeated sleeps leave the stored
            // value unchanged.
            if (!Preferences.ContainsKey(_consts.APP_IS_ASLEEP))
            {
                Preferences.Set(_consts.APP_IS_ASLEEP, true);
            }

            base.OnSleep();
        }

        // Handle when your app resumes
        protected override void OnResume()
        {
            _loggerManager.Info("", "OnResume");

            // Unlike in OnStart, the flag removal here runs through the operation helper.
            _operation.Exec(() =>
            {
                if (Preferences.ContainsKey(_consts.APP_IS_ASLEEP))
                {
                    Preferences.Remove(_consts.APP_IS_ASLEEP);
                }
            }, nameof(OnResume));

            base.OnResume();
        }

        /// <summary>
        /// The optional sender lets this method serve as the SetupMainPage message callback and
        /// also be called directly with no arguments.
        /// </summary>
        private void SetupMainPage(object sender = null)
        {
            _operation.Exec(() =>
            {
                _navigationService.SetLandingPageAsMain();
            }, nameof(SetupMainPage));
        }

        private void ResetApp(object sender)
        {
            // Clears the registration code and status, the server URL, the current jobsite and
            // user, the jobsite settings and the backend registration flag, and then closes the
            // app. INSTALLATION_ID is not cleared, so the id survives a reset.
            _operation.Exec(() =>
            {
                var appSettingsHelper = ServiceLocator.Current.GetInstance<IAppSettingsHelper>();
                appSettingsHelper.ClearRegisterCode();
                appSettingsHelper.ClearRegistrationProcessSuccess();
                appSettingsHelper.ClearSetting(_consts.AppSettings.SERVER_URL);

                var persistedMemoryService = ServiceLocator.Current.GetInstance<IPersistedMemoryService>();
                persistedMemoryService.CurrentJobsiteModel = null;
                ServiceLocator.Current.GetInstance<IJobsitesInfoHelper>().ClearCurrentJobsiteId();

                var userManager = ServiceLocator.Current.GetInstance<IUserManager>();
                userManager.ClearCurrentUser();

                var jobsiteService = ServiceLocator.Current.GetInstance<IJobsiteChangeService>();
                jobsiteService.SetUpSettings(null, null);

                appSettingsHelper.ClearSetting(_consts.AppSettings.REGISTRATION_AT_BACKEND_SUCCESS);

                ServiceLocator.Current.GetInstance<IDeviceHelper>().CloseApplication();
            }, nameof(ResetApp));
        }

        private void ResetAppCompatibilityVersionChanged(object sender)
        {
            // Clears the first-download flag and the last sync date, and stores the running
            // version as APP_VERSION before closing. Unlike ResetApp, this handler runs outside
            // the operation helper.
            var appSettingsHelper = ServiceLocator.Current.GetInstance<IAppSettingsHelper>();
            appSettingsHelper.ClearSetting(_consts.AppSettings.IS_FIRST_DOWNLOAD);
            appSettingsHelper.ClearLastSyncDate();

            var appVersion = ServiceLocator.Current.GetInstance<IApplicationVersion>();
            appSettingsHelper.SaveAppSetting(_consts.AppSettings.APP_VERSION, appVersion.GetVersion());

            ServiceLocator.Current.GetInstance<IDeviceHelper>().CloseApplication();
        }

        private void SetInstallationIdIfNeeded()
        {
            // The id is generated only once and is then reused on every later launch, because an
            // existing setting is never overwritten.
            if (!_appSettingsHelper.AppSettingExists(_consts.AppSettings.INSTALLATION_ID))
            {
                var installationId = Guid.NewGuid().ToString();
                _appSettingsHelper.SaveAppSetting(_consts.AppSettings.INSTALLATION_ID, installationId);
            }
        }
    }
}
