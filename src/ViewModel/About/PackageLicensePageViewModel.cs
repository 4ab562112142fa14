/*
 * Shows the list of package licenses. OnLoading raises IsLoadingData and runs LoadPage, which
 * calls the base LoadPage and then ConstructList to rebuild PackageList from the license service;
 * the flag is then lowered. A command opens a tapped package's license link in the browser.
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
    public class PackageLicensePageViewModel : PageViewModel
    {
        private readonly ILicenseService _licenseService;
        private readonly IDeviceHelper _deviceHelper;

        private System.Collections.ObjectModel.ObservableCollection<PackageLicenseViewModel> _packageList;

        public System.Collections.ObjectModel.ObservableCollection<PackageLicenseViewModel> PackageList
        {
            get
            {
                // Created lazily when read before any assignment, so bindings never see null; this
                // lazy creation raises no change notification.
                return _packageList ?? (_packageList = new System.Collections.ObjectModel.ObservableCollection<PackageLicenseViewModel>());
            }
            protected set
            {
                this.SetProperty(ref _packageList, value);
            }
        }

        public PackageLicensePageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper, IMessagingHelper messagingHelper,
            ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation, IDeviceHelper deviceHelper, ILicenseService licenseService) : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _deviceHelper = deviceHelper;
            _licenseService = licenseService;
        }

        public async override Task OnLoading()
        {
            _loggerManager.Start("OnLoading", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/PackageLicensePageViewModel.cs");
            // The flag is raised before loading and cleared only after the base OnLoading returns,
            // so a loading indicator bound to it covers the whole load.
            IsLoadingData = true;
            await LoadPage();
            await base.OnLoading();
            IsLoadingData = false;
            _loggerManager.End("5479168", "OnLoading", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/PackageLicensePageViewModel.cs");
        }

        protected async override Task LoadPage()
        {
            _loggerManager.Start("LoadPage", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/PackageLicensePageViewModel.cs");
            await base.LoadPage();
            await ConstructList();
            _loggerManager.End("8513901", "LoadPage", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/PackageLicensePageViewModel.cs");
        }

        private async Task ConstructList()
        {
            _loggerManager.Start("ConstructList", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/PackageLicensePageViewModel.cs");
            // Replacing the collection first means a repeated load rebuilds the list instead of
            // appending duplicates. It also means the view shows an empty list while the service
            // call is awaited.
            PackageList = new System.Collections.ObjectModel.ObservableCollection<PackageLicenseViewModel>();
            var licenses = await _licenseService.Get();
            // Each Add raises a collection change, so rows appear one at a time. Only the four
            // shown license fields are copied into the row view model.
            foreach (var license in licenses)
            {
                PackageList.Add(new PackageLicenseViewModel
                {
                    LicenseType = license.LicenseType,
                    LicenseUrl = license.LicenseUrl,
                    PackageName = license.PackageName,
                    PackageVersion = license.PackageVersion
                });
            }

            _loggerManager.End("9911297", "ConstructList", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/PackageLicensePageViewModel.cs");
        }

        public ICommand LicenseUrlClickCommand
        {
            get
            {
                // A new command is built on every read, and its parameter is the tapped row. A
                // null row, or a null, relative or malformed LicenseUrl, throws before the browser
                // opens.
                return new Microsoft.Maui.Controls.Command<PackageLicenseViewModel>((package) =>
                {
                    _loggerManager.Start("LicenseUrlClickCommand", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/PackageLicensePageViewModel.cs");
                    _deviceHelper.OpenBrowser(new Uri(package.LicenseUrl));
                    _loggerManager.End("9923649", "LicenseUrlClickCommand", "/Users/builduser/JenkinsServerJobs/Builds/Maple_9.58.6/BuildProcess/Sources/ZalreTia/ViewModel/About/PackageLicensePageViewModel.cs");
                });
            }
        }
    }
}
