/*
 * Hosts a tabbed scaffold page with a details tab and a standing material tab, each backed by an
 * injected child view model. OnCreating opens a session token and listens for a list-item-selected
 * message from the scaffold search page (a ScaffoldViewModel) or the barcode scan page (a label
 * string). The first message removes both listeners, stores the label and resolves the scaffold
 * from the app data container, or reports it missing and navigates back. OnLoading and the
 * tab-changed command then load the selected tab's child once and rebuild the title, and a command
 * records a once-per-day work log.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.BarcodeScan;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Movement.StandingMaterial;
using ZalreTia.ViewModel.Scaffold.ScaffoldSearchPage;
using System.Windows.Input;

namespace ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage
{
    public class ScaffoldDetailTabPageViewModel : PageViewModel
    {
        /// <summary>
        /// Cached command instances, created on first access by the matching properties.
        /// </summary>
        private ICommand _tabChangedCommand;
        private ICommand _scaffoldWorkLogCommand;
        private int _selectedTab;
        private string _title = " ";

        private readonly IAppDataContainerService _dataContainerService;
        private readonly ISessionService _sessionService;
        private readonly IScaffoldWorkLogDataService _scaffoldWorkLogDataService;
        private readonly IThreadManager _threadManager;

        /// <summary>
        /// Set once the matching child has finished its first OnLoading, so each tab loads at most
        /// once per page instance. Because a tab is never reloaded, the scaffold must be resolved
        /// before its first load or the child sees a null ScaffoldModel.
        /// </summary>
        private bool _isStandingMaterialPageLoaded;
        private bool _isScaffoldDetailPageLoaded;
        private bool _isLoading;
        /// <summary>
        /// When true, OnLoading returns before loading any tab or setting the title.
        /// </summary>
        private bool _skipOnLoading;
        /// <summary>
        /// Day of the last work log saved through this instance; its default value never equals
        /// today, so the first request always passes the same-day check.
        /// </summary>
        private DateTime _workLogRegistration;

        public ScaffoldDetailTabPageViewModel(INavigationService navigationService, 
                                              ICommandFactory commandFactory,
                                              IPopupHelper popupHelper, 
                                              IMessagingHelper messagingHelper, 
                                              ILoggerManager loggerManager, 
                                              ITranslationService translationService,
                                              IAppDataContainerService dataContainerService, 
                                              ISessionService sessionService, 
                                              IOperationHelper operation,
                                              IScaffoldWorkLogDataService scaffoldWorkLogDataService, 
                                              IScaffoldDetailPageViewModel scaffoldDetailPageViewModel, 
                                              IStandingMaterialPageViewModel standingMaterialPageViewModel,
                                              IThreadManager threadManager) 
                                              : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {

            ScaffoldDetailPageViewModel = scaffoldDetailPageViewModel;
            StandingMaterialPageViewModel = standingMaterialPageViewModel;
            _dataContainerService = dataContainerService;
            _sessionService = sessionService;
            _scaffoldWorkLogDataService = scaffoldWorkLogDataService;
            _threadManager = threadManager;
        }

        public IScaffoldDetailPageViewModel ScaffoldDetailPageViewModel { get; }
        public IStandingMaterialPageViewModel StandingMaterialPageViewModel { get; }

        /// <summary>
        /// Null until a selection message resolves a scaffold, and stays null when the label is not
        /// in the data container; the child view models and SetTitle read it.
        /// </summary>
        public ScaffoldModel ScaffoldModel { get; private set; }

        public string ScaffoldLabel { get; set; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public int SelectedTab
        {
            get => _selectedTab;
            set => this.SetProperty(ref _selectedTab, value);
        }

        public bool IsLoading
        {
            get => _isLoading;

            set => this.SetProperty(ref _isLoading, value);
        }

        /// <summary>
        /// Loads the newly selected tab if it has not been loaded yet, then rebuilds the title for
        /// it.
        /// </summary>
        public ICommand TabChangedCommand => _tabChangedCommand ?? (_tabChangedCommand = CommandFactory.CreateCommand(() =>
        {
            Operation.UserActionAsync(async () =>
            {
                await OnTabChange();
                SetTitle();
            }, nameof(TabChangedCommand));
        }));

        /// <summary>
        /// Logs daily use of the current scaffold at most once per calendar day per instance.
        /// Example: after a save, _workLogRegistration equals DateTime.Today, so later taps that
        /// day stop at the information message; the next day the comparison fails and the
        /// confirmation appears again.
        /// </summary>
        public ICommand ScaffoldWorkLogCommand => _scaffoldWorkLogCommand ?? (_scaffoldWorkLogCommand = CommandFactory.CreateCommand(() =>
        {
            Operation.ExecAsync(async () =>
            {
                if (_workLogRegistration == DateTime.Today)
                {
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_WorkLog_Information"), TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_WorkLog_DailyScaffoldUseIsAlreadyLogged"), TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_WorkLog_OK"));
                    return;
                }

                // Without a resolved scaffold the request ends silently, with no message and no
                // save.
                if (ScaffoldModel != null)
                {
                    if (await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_WorkLog_Confirmation"), TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_WorkLog_DoYouWantToLogDailyScaffoldUse"), TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_WorkLog_Yes"), TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_WorkLog_No")))
                    {
                        await _scaffoldWorkLogDataService.Save(ScaffoldModel.Id);
                        // Recorded only after Save completes, so a declined confirmation or a
                        // failed save leaves the day unlogged.
                        _workLogRegistration = DateTime.Today;
                    }
                }
            });
        }));

        public async override Task OnCreating()
        {
            _loggerManager.Start();

            _sessionService.CreateToken();

            // Both sources publish under the same message type; the payload type tells them apart
            // and selects the matching FindScaffoldDetails overload.
            MessagingHelper.Subscribe<ScaffoldSearchPageViewModel, ScaffoldViewModel>(this, MessagesTypes.ListItemSelected, FindScaffoldDetails);
            MessagingHelper.Subscribe<BarcodeScanPageViewModel, string>(this, MessagesTypes.ListItemSelected, FindScaffoldDetails);

            await Task.CompletedTask;

            _loggerManager.End();
        }

        public async override Task OnLoading()
        {
            _loggerManager.Start();

            if (_skipOnLoading)
            {
                _loggerManager.End();
                return;
            }

            await OnTabChange();
            SetTitle();

            _loggerManager.End();
        }

        public async override Task OnBackButton()
        {
            _loggerManager.Start();

            // While the details child reports a running download, leaving is refused and an
            // information popup is shown instead.
            if (!ScaffoldDetailPageViewModel.Downloading)
            {
                await NavigationService.GoBackToRootAsync(true);
            }
            else
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_Information"), TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_Message_WaitForDownloadComplete"), "OK");
            }

            _loggerManager.End();
        }

        /// <summary>
        /// Handles search-page selections by reducing the scaffold to its label and continuing as
        /// for a scanned barcode.
        /// </summary>
        private void FindScaffoldDetails(object sender, ScaffoldViewModel scaffold)
        {
            FindScaffoldDetails(sender, scaffold.Label);
        }

        private void FindScaffoldDetails(object sender, string scaffoldLabel)
        {
            // Unsubscribing first makes only the first selection count; later messages from either
            // source no longer reach this instance.
            MessagingHelper.Unsubscribe<ScaffoldSearchPageViewModel, ScaffoldViewModel>(this, MessagesTypes.ListItemSelected);
            MessagingHelper.Unsubscribe<BarcodeScanPageViewModel, string>(this, MessagesTypes.ListItemSelected);

            ScaffoldLabel = scaffoldLabel;

            ScaffoldModel = _dataContainerService.GetScaffoldByLabel(scaffoldLabel);

            if (ScaffoldModel == null)
            {
                // An unknown label shows a not-found message and then leaves the page.
                Operation.ExecAsync(() => ShowMessageNotFoundAndBack(scaffoldLabel));
            }
        }

        public async Task ShowMessageNotFoundAndBack(string scaffoldLabel)
        {
            _loggerManager.Start();

            await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Picture;key:BarcodeScanPage_Message_InformationTitle"), string.Format(TranslationService.GetText("group:Mobile_Picture;key:BarcodeScanPage_Message_Scaffold{0}NotFound"), scaffoldLabel), TranslationService.GetText("group:Mobile_Picture;key:BarcodeScanPage_Message_OK"));
            // Back navigation is marshalled to the main thread and goes through OnBackButton, so
            // the download check still applies.
            await _threadManager.BeginInvokeOnMainThreadAsync(OnBackButton);

            _loggerManager.End();
        }

        private async Task OnTabChange()
        {
            // Tab indices outside the two handled enum values load nothing.
            switch ((ScaffoldDetailTab)SelectedTab)
            {
                case ScaffoldDetailTab.Details:

                    if (!_isScaffoldDetailPageLoaded)
                    {
                        // The child receives this page so it can read ScaffoldModel; the flag is
                        // set only after loading finishes, so a load that throws is retried on the
                        // next change.
                        await ScaffoldDetailPageViewModel.OnLoading(this);
                        _isScaffoldDetailPageLoaded = true;
                    }

                    break;

                case ScaffoldDetailTab.StandingMaterial:

                    if (!_isStandingMaterialPageLoaded)
                    {
                        await StandingMaterialPageViewModel.OnLoading(this);
                        _isStandingMaterialPageLoaded = true;
                    }

                    break;
            }
        }

        private void SetTitle()
        {
            // Example: on the details tab with a scaffold labelled A100, the title becomes the
            // translated details caption followed by " - A100"; without a scaffold only the
            // caption is used, and other tab values leave the title unchanged.
            switch ((ScaffoldDetailTab)SelectedTab)
            {
                case ScaffoldDetailTab.Details:

                    var title = TranslationService.GetText("group:Mobile_Main;key:ScaffoldDetailPage_ScaffoldDetail");

                    if (ScaffoldModel != null)
                    {
                        title += " - " + ScaffoldModel.Label;
                    }

                    Title = title;

                    break;
                case ScaffoldDetailTab.StandingMaterial:

                    var title2 = TranslationService.GetText("group:Mobile_Main;key:StandingMaterialPage_StandingMaterial");

                    if (ScaffoldModel != null)
                    {
                        title2 += " - " + ScaffoldModel.Label;
                    }

                    Title = title2;

                    break;
            }
        }
    }
}
