/*
 * Backs the about page. On loading it fills the version text, the code name and a top margin
 * derived from the screen diagonal. It also offers commands that open an external link in the
 * browser or push the package license page. The version object and device helper come from the
 * constructor; the other services used here come from the PageViewModel base. Each lifecycle
 * method is bracketed by paired Start and End logger calls.
 */
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using System.Windows.Input;

namespace ZalreTia.ViewModel.About
{
    public class AboutPageViewModel : PageViewModel
    {
        private readonly IApplicationVersion _applicationVersion;
        private readonly IDeviceHelper _deviceHelper;

        public AboutPageViewModel(IApplicationVersion applicationVersion, INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
          ILoggerManager loggerManager, ITranslationService translationService, IDeviceHelper deviceHelper, IOperationHelper operation) : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _applicationVersion = applicationVersion;
            _deviceHelper = deviceHelper;
        }

        private string _appVersion;
        /// <summary>
        /// The private setter means only OnLoading fills this, and SetProperty notifies bindings
        /// only when the text actually changes.
        /// </summary>
        public string AppVersion
        {
            get
            {
                return _appVersion;
            }
            private set
            {
                this.SetProperty(ref _appVersion, value);
            }
        }

        private string _appCodeName;
        public string AppCodeName
        {
            get
            {
                return _appCodeName;
            }
            private set
            {
                this.SetProperty(ref _appCodeName, value);
            }
        }

        private Microsoft.Maui.Thickness _topMargin;

        public Microsoft.Maui.Thickness TopMargin
        {
            get { return _topMargin; }
            private set
            {
                this.SetProperty(ref _topMargin, value);
            }
        }

        /// <summary>
        /// A new Command is built on every read. The command parameter is the link string, and new
        /// Uri throws on a null, relative or malformed string; here that happens inside the
        /// Operation.UserAction call.
        /// </summary>
        public ICommand LinkClickCommand
        {
            get
            {
                return new Microsoft.Maui.Controls.Command<string>((url) =>
                {
                    _loggerManager.Start("LinkClickCommand", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/AboutPageViewModel.cs");
                    Operation.UserAction(() =>
                    {
                        _deviceHelper.OpenBrowser(new Uri(url));
                    }, "LinkClickCommand", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/AboutPageViewModel.cs");
                    _loggerManager.End("2011108", "LinkClickCommand", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/AboutPageViewModel.cs");
                });
            }
        }

        private ICommand _librariesClickCommand;

        public ICommand LibrariesClickCommand
        {
            get
            {
                // Created once and cached in the backing field, so every read returns the same
                // command. The lambda starts the navigation through UserActionAsync without
                // awaiting it.
                return _librariesClickCommand ?? (_librariesClickCommand = CommandFactory.CreateCommand(() =>
                {
                    Operation.UserActionAsync(async () =>
                    {
                        await NavigationService.PushViewAsync(typeof(PackageLicensePageViewModel), true);
                    }, "LibrariesClickCommand", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/AboutPageViewModel.cs");
                }));
            }
        }

        public async override Task OnLoading()
        {
            _loggerManager.Start("OnLoading", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/AboutPageViewModel.cs");
            // ScreenSize divided by -1.4 gives a negative top margin. A diagonal of 839.2 gives
            // about -599.4, which pulls the content upward.
            TopMargin = new Microsoft.Maui.Thickness(0, ScreenSize / -1.4, 0, 0);
            // The translated text is a format string whose {0} receives the version. Text without
            // a placeholder drops the version, and stray braces make string.Format throw
            // FormatException.
            AppVersion = string.Format(TranslationService.GetText("group:Mobile_Main;key:AboutPage_Version{0}"), _applicationVersion.GetVersion());
            AppCodeName = _applicationVersion.GetCodeName();
            await base.OnLoading();
            _loggerManager.End("2929734", "OnLoading", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/AboutPageViewModel.cs");
        }

        public async override Task OnUnLoading()
        {
            _loggerManager.Start("OnUnLoading", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/AboutPageViewModel.cs");
            await base.OnUnLoading();
            _loggerManager.End("2223848", "OnUnLoading", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/AboutPageViewModel.cs");
        }
    }
}
