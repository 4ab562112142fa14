/*
 * Drives the landing page, where each visible menu entry starts one job. Each time the page
 * appears, RefreshMenu reads four values into fields: the registration flag, the first-download
 * flag, the current user and the current jobsite. The visibility properties are worked out from
 * these fields and from the user manager's rights, and RefreshMenu then raises a change
 * notification for each one. The entries unlock in a chain: Register, then Download, then
 * Synchronization and the feature entries, which also need jobsite switches and user rights. If a
 * jobsite change is pending, OnAppearing skips the refresh and sends a reset message to the app.
 * Every command is built lazily, runs inside Operation.UserActionAsync and mostly only navigates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.About;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Download;
using ZalreTia.ViewModel.Inspections.InspectionListPage;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.LEM.LemListPage;
using ZalreTia.ViewModel.Movement.MovementListPage;
using ZalreTia.ViewModel.Register;
using ZalreTia.ViewModel.Requests.RequestListPage;
using ZalreTia.ViewModel.Requests.RequestTemplateListPage;
using ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage;
using ZalreTia.ViewModel.Scaffold.ScaffoldGalleryPage;
using ZalreTia.ViewModel.Settings;
using ZalreTia.ViewModel.Synchronization;

namespace ZalreTia.ViewModel.Landing
{
    /// <summary>
    /// Main menu: one entry per job the registration state, the user's rights and the jobsite's
    /// switches allow, plus the toolbar menu of MenuActionTypes.
    /// </summary>
    public class LandingDetailViewModel : PageViewModel
    {
        #region Fields

        /// <summary>
        /// Services taken from the constructor and kept for the page's lifetime; RefreshMenu and
        /// RunMenuAction are their main users.
        /// </summary>
        private readonly IAppSettingsHelper _appSettings;
        private readonly IConstService _consts;
        private readonly IUserManager _userManager;
        private readonly IPersistedMemoryService _persistedMemoryService;
        private readonly IAppDataContainerService _appDataContainerService;
        private readonly IHelpService _helpService;

        /// <summary>
        /// Each command field starts null and is filled by the ??= in its property on first read,
        /// so one instance is reused for the page's lifetime.
        /// </summary>
        private ICommand _openMenuCommand;
        private ICommand _registerCommand;
        private ICommand _downloadCommand;
        private ICommand _synchronizationCommand;
        private ICommand _lemListCommand;
        private ICommand _movementListCommand;
        private ICommand _inspectionListCommand;
        private ICommand _requestListCommand;
        private ICommand _newRequestCommand;
        private ICommand _scaffoldGalleryCommand;
        private ICommand _scaffoldDetailSearchCommand;
        private ICommand _scaffoldDetailBarcodeCommand;

        /// <summary>
        /// These four values change only inside RefreshMenu. The visibility properties read them
        /// each time they are evaluated, but the UI learns of a new value only through the
        /// notifications RefreshMenu raises.
        /// </summary>
        private bool _isRegistered;
        private bool _isDataDownloaded;
        private UserModel _user;
        private JobsiteModel _jobsite;

        #endregion Fields

        #region Constructor

        public LandingDetailViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper,
            IMessagingHelper messagingHelper, ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation,
            IAppSettingsHelper appSettings, IConstService consts, IUserManager userManager, IPersistedMemoryService persistedMemoryService,
            IAppDataContainerService appDataContainerService, IHelpService helpService)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _appSettings = appSettings;
            _consts = consts;
            _userManager = userManager;
            _persistedMemoryService = persistedMemoryService;
            _appDataContainerService = appDataContainerService;
            _helpService = helpService;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Shown only until registration has succeeded; after that the Download or Synchronization
        /// entry takes its place.
        /// </summary>
        public bool RegisterIsVisible => !_isRegistered;

        /// <summary>
        /// The first download is offered until it has run once for the jobsite.
        /// </summary>
        public bool DownloadIsVisible => _isRegistered && !_isDataDownloaded;

        /// <summary>
        /// Once registered, this and DownloadIsVisible are mutually exclusive and depend only on
        /// whether IS_FIRST_DOWNLOAD exists. Example: registered with no download gives Download
        /// only; after the first download, Synchronization only.
        /// </summary>
        public bool SynchronizationIsVisible => _isRegistered && _isDataDownloaded;

        /// <summary>
        /// Every feature entry requires SynchronizationIsVisible. Entries that test a jobsite
        /// switch stay hidden while _jobsite is null. The user-manager rights are read live, not
        /// cached.
        /// </summary>
        public bool LemListIsVisible => SynchronizationIsVisible && _jobsite != null && _jobsite.IsLemEnabled && _userManager.HasLemAccess;

        /// <summary>
        /// Unlike most feature entries, this one does not check any jobsite switch; it needs only
        /// synchronization and material access.
        /// </summary>
        public bool MovementListIsVisible => SynchronizationIsVisible && _userManager.HasMaterialAccess;

        public bool InspectionListIsVisible => SynchronizationIsVisible && _jobsite != null && _jobsite.IsInspectionEnabled && _userManager.HasInspectionAccess;

        /// <summary>
        /// Approvers see the request list only; requestors may also start a new request.
        /// </summary>
        public bool RequestListIsVisible => SynchronizationIsVisible && _jobsite != null && _jobsite.IsRequestFormEnabled
            && (_userManager.HasRequestAccessAsRequestor || _userManager.HasRequestAccessAsApprover);

        /// <summary>
        /// A requestor sees both this and the request list. An approver-only user gets false here
        /// but true for RequestListIsVisible.
        /// </summary>
        public bool NewRequestIsVisible => SynchronizationIsVisible && _jobsite != null && _jobsite.IsRequestFormEnabled && _userManager.HasRequestAccessAsRequestor;

        public bool ScaffoldGalleryIsVisible => SynchronizationIsVisible && _jobsite != null && _jobsite.IsMobilePictureManagementOn;

        /// <summary>
        /// Needs no jobsite switch or user right, so every registered user with downloaded data
        /// sees the scaffold detail entries.
        /// </summary>
        public bool ScaffoldDetailIsVisible => SynchronizationIsVisible;

        /// <summary>
        /// Null until RefreshMenu has loaded a user or jobsite, which the view shows as empty.
        /// </summary>
        public string UserName => _user?.UserName;

        public string JobsiteLabel => _jobsite?.Label;

        #endregion Properties

        #region Commands

        /// <summary>
        /// Shows the menu entries as an action sheet and runs the one picked; Feedback has no
        /// text and is not offered.
        /// </summary>
        public ICommand OpenMenuCommand => _openMenuCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // The list order is the order shown on the sheet. The translated label is also the key
            // used to map the pick back, so if two labels translated the same, FirstOrDefault
            // would pick the earlier entry.
            var menu = new List<KeyValuePair<string, MenuActionTypes>>
            {
                new(TranslationService.GetText("group:Mobile_Main;key:LandingMasterPage_ChangeJobsite"), MenuActionTypes.JobsiteChange),
                new(TranslationService.GetText("group:Mobile_Main;key:LandingMasterPage_Settings"), MenuActionTypes.SettingsPage),
                new(TranslationService.GetText("group:Mobile_Main;key:LandingMasterPage_ViewLog"), MenuActionTypes.ViewLog),
                new(TranslationService.GetText("group:Mobile_Main;key:LandingMasterPage_PrivacyPolicy"), MenuActionTypes.PrivacyPolicy),
                new(TranslationService.GetText("group:Mobile_Main;key:LandingMasterPage_Help"), MenuActionTypes.Help),
                new(TranslationService.GetText("group:Mobile_Main;key:LandingMasterPage_About"), MenuActionTypes.About)
            };

            // The sheet gets a title, the cancel label and the entry labels, and returns the label
            // the user tapped.
            var selected = await PopupHelper.ShowActionSheetAsync(
                TranslationService.GetText("group:Mobile_Main;key:LandingMasterPage_Menu"),
                TranslationService.GetText("group:Mobile_Main;key:LandingMasterPage_Cancel"),
                menu.Select(x => x.Key).ToList());

            // A dismissed sheet or Cancel matches no entry and gives None.
            var action = menu.FirstOrDefault(x => x.Key == selected).Value;
            // For None, RunMenuAction matches no case and does nothing but log.
            await RunMenuAction(action);
        }));

        public ICommand RegisterCommand => _registerCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // Offered only while RegisterIsVisible is true, before registration has succeeded.
            await NavigationService.PushViewAsync(typeof(RegisterPageViewModel));
        }));

        /// <summary>
        /// The page is pushed first: its view model subscribes to StartDownload from this sender
        /// type when it is built.
        /// </summary>
        public ICommand DownloadCommand => _downloadCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await NavigationService.PushViewAsync(typeof(DownloadPageViewModel));
            MessagingHelper.SendMessage(this, MessagesTypes.StartDownload);
        }));

        public ICommand SynchronizationCommand => _synchronizationCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // Follows the same order as DownloadCommand: the page is pushed and awaited before
            // StartSynchronization is sent from this view model.
            await NavigationService.PushViewAsync(typeof(SynchronizationPageViewModel));
            MessagingHelper.SendMessage(this, MessagesTypes.StartSynchronization);
        }));

        public ICommand LemListCommand => _lemListCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await NavigationService.PushViewAsync(typeof(LemListPageViewModel));
        }));

        // The list pages below take no view model in their constructor, so they are pushed by key.

        public ICommand MovementListCommand => _movementListCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // Pushed by the view model type's name rather than by its type.
            await NavigationService.PushViewAsync(typeof(MovementListPageViewModel).ToString());
        }));

        public ICommand InspectionListCommand => _inspectionListCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await NavigationService.PushViewAsync(typeof(InspectionListPageViewModel).ToString());
        }));

        public ICommand RequestListCommand => _requestListCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await NavigationService.PushViewAsync(typeof(RequestListPageViewModel));
        }));

        public ICommand NewRequestCommand => _newRequestCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // A new request starts from the template list page, not from a request page directly.
            await NavigationService.PushViewAsync(typeof(RequestTemplateListPageViewModel));
        }));

        public ICommand ScaffoldGalleryCommand => _scaffoldGalleryCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await NavigationService.PushViewAsync(typeof(ScaffoldGalleryPageViewModel));
        }));

        /// <summary>
        /// The search page goes on top and the detail page is put under it, so the picked scaffold
        /// is sent to the detail page, which the search page then goes back to.
        /// </summary>
        public ICommand ScaffoldDetailSearchCommand => _scaffoldDetailSearchCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await NavigationService.PushViewAsync(typeof(ScaffoldDetailScaffoldSearchPageViewModel));
            await NavigationService.InsertPageBeforeLastPage(typeof(ScaffoldDetailTabPageViewModel));
        }));

        public ICommand ScaffoldDetailBarcodeCommand => _scaffoldDetailBarcodeCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // Works like ScaffoldDetailSearchCommand, with the barcode scan page on top in place
            // of the search page.
            await NavigationService.PushViewAsync(typeof(ScaffoldDetailBarcodeScanPageViewModel));
            await NavigationService.InsertPageBeforeLastPage(typeof(ScaffoldDetailTabPageViewModel));
        }));

        #endregion Commands

        #region Methods

        /// <summary>
        /// A jobsite picked on the change page is switched here, by the app, once the page is back
        /// on top; otherwise the menu entries are refreshed.
        /// </summary>
        public override void OnAppearing()
        {
            // Start and End bracket the method, so each exit, including the early return below,
            // calls End itself.
            _loggerManager.Start();
            base.OnAppearing();

            // The pending change is a string setting. A missing or empty value means no change is
            // waiting, and the menu is refreshed as usual.
            var newJobsiteId = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.JOBSITE_CHANGE_IN_PROCESS);
            if (!string.IsNullOrEmpty(newJobsiteId))
            {
                // The setting is cleared before the reset message, so a later OnAppearing does not
                // send the same jobsite change again.
                _appSettings.ClearSetting(_consts.AppSettings.JOBSITE_CHANGE_IN_PROCESS);
                // The new jobsite id is passed as the message argument. On this path the menu is
                // not refreshed; the reset is left to the message's handler.
                MessagingHelper.SendMessage(new NotifyBase(), MessagesTypes.ChangeJobsiteResetApp, newJobsiteId);
                _loggerManager.End();
                return;
            }

            // The task from ExecAsync is not awaited, so OnAppearing logs End and returns while
            // RefreshMenu may still be filling data.
            Operation.ExecAsync(RefreshMenu);
            _loggerManager.End();
        }

        /// <summary>
        /// Once registered, the jobsite data is read into memory before any job uses it (the first
        /// download compares against it, so an empty database is read too).
        /// </summary>
        private async Task RefreshMenu()
        {
            _loggerManager.Start();

            // The first-download flag counts as set whenever the setting exists, whatever value it
            // holds.
            _isRegistered = _appSettings.IsRegistrationProcessSuccess();
            _isDataDownloaded = _appSettings.AppSettingExists(_consts.AppSettings.IS_FIRST_DOWNLOAD);
            _user = _userManager.CurrentUser;
            _jobsite = _persistedMemoryService.CurrentJobsiteModel;

            // The data container is filled only once per app data load: skipped when not
            // registered, or when already filled. IsLoadingData stays true while the fill is
            // awaited.
            if (_isRegistered && !_appDataContainerService.IsDataFilled)
            {
                IsLoadingData = true;
                await _appDataContainerService.FillAsync();
                IsLoadingData = false;
            }

            // No visibility property notifies on its own, so each must be listed here. A new menu
            // entry needs its own line, or the view keeps its old value.
            OnPropertyChanged(nameof(RegisterIsVisible));
            OnPropertyChanged(nameof(DownloadIsVisible));
            OnPropertyChanged(nameof(SynchronizationIsVisible));
            OnPropertyChanged(nameof(LemListIsVisible));
            OnPropertyChanged(nameof(MovementListIsVisible));
            OnPropertyChanged(nameof(InspectionListIsVisible));
            OnPropertyChanged(nameof(RequestListIsVisible));
            OnPropertyChanged(nameof(NewRequestIsVisible));
            OnPropertyChanged(nameof(ScaffoldGalleryIsVisible));
            OnPropertyChanged(nameof(ScaffoldDetailIsVisible));
            OnPropertyChanged(nameof(UserName));
            OnPropertyChanged(nameof(JobsiteLabel));

            _loggerManager.End();
        }

        private async Task RunMenuAction(MenuActionTypes action)
        {
            _loggerManager.Start();

            // Any value without a case, including None from a dismissed sheet, falls through and
            // does nothing.
            switch (action)
            {
                case MenuActionTypes.JobsiteChange:
                    // The jobsite picked on that page is applied later, by OnAppearing, through
                    // the JOBSITE_CHANGE_IN_PROCESS setting.
                    await NavigationService.GoToChangeJobsitePage();
                    break;
                case MenuActionTypes.SettingsPage:
                    await NavigationService.PushViewAsync(typeof(SettingsPageViewModel));
                    break;
                case MenuActionTypes.ViewLog:
                    await NavigationService.PushViewAsync(typeof(DiagnosticsPageViewModel));
                    break;
                case MenuActionTypes.PrivacyPolicy:
                    await NavigationService.GoToPrivacyPolicyPage();
                    break;
                case MenuActionTypes.Help:
                    // Help is opened by the help service, not by pushing a page.
                    await _helpService.View();
                    break;
                case MenuActionTypes.About:
                    // The about page resolves its view model itself.
                    await NavigationService.PushViewAsync(typeof(AboutPageViewModel).ToString());
                    break;
            }

            _loggerManager.End();
        }

        #endregion Methods
    }
}
