/*
 * Runs one synchronization pass for the sync screen and turns its progress into what the screen
 * shows. A StartSynchronization message starts StartSynchronization, which checks the network,
 * server reachability and connection quality, then privacy-policy acceptance and user
 * authentication, and then calls Synchronize. Synchronize syncs data, uploads any pictures, sends
 * logs and publishes a summary built by PrepareSummary. Progress callbacks from the sync services
 * set SyncState, and its setter derives the label, the busy indicator and cancel visibility. The
 * cancel command and the back button both read SyncState to decide what to do, so that state is
 * shared between the running pass and user actions.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.PrivacyPolicy;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.ViewModel.Landing;

namespace ZalreTia.ViewModel.Synchronization
{
    public class SynchronizationPageViewModel : PageViewModel
    {
        private readonly IConnectionStateService _connectionStateService;
        private readonly IDeviceHelper _deviceHelper;
        private readonly IPrivacyPolicyService _privacyPolicyService;
        private readonly IUserManager _userManager;
        private readonly ILemManager _lemManager;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly IPersonManager _personManager;
        private readonly IDataSyncService _dataSyncService;
        private readonly IContinuationHelper _continuationHelper;
        private readonly IDisplayFormatHelper _displayFormatHelper;
        private readonly IPicturesUploadSyncService _picturesUploadSyncService;
        private readonly IAppSettingsHelper _appSettings;
        private readonly IConstService _consts;
        private readonly IAppService _appService;
        private readonly IDiagnosticSyncService _diagnosticSyncService;
        private readonly IDiagnosticService _diagnosticService;
        private readonly IAuthenticationService _authenticationService;
        private readonly IUserSyncService _userSyncService;
        private readonly ISessionService _sessionService;
        private readonly IScaffoldDataService _scaffoldDataService;
        private readonly INetworkValidationHelper _networkValidationHelper;
        /// <summary>
        /// Told when a pass starts and finishes. Each early return and the normal end of
        /// StartSynchronization call SynchronizationFinished after SynchronizationStarted.
        /// </summary>
        private readonly ISyncStateService _syncStateService;

        /// <summary>
        /// Created on first read of CancelSyncCommand and reused after that.
        /// </summary>
        private ICommand _cancelSyncCommand;

        private string _syncLabel;
        private bool _showSyncProcess;
        private string _errorMessage;
        private bool _indicatorRunning;
        private bool _cancelVisibility;
        /// <summary>
        /// -1 until a counted upload step reports progress. With ItemsTotal it fills the "{0}/{1}"
        /// parts of the counted upload labels.
        /// </summary>
        private int _itemCounter = -1;
        private int _itemsTotal = -1;
        private SyncState _syncState;
        /// <summary>
        /// Collects the summary groups of the current pass: data sync groups first, then picture
        /// upload groups appended. It is published through GroupedSummary only when the pass
        /// completes.
        /// </summary>
        private ObservableCollection<SummaryItemGroupViewModel> _summaryItems;
        /// <summary>
        /// Backing field of GroupedSummary. It stays null until first read or assignment.
        /// </summary>
        private ObservableCollection<SummaryItemGroupViewModel> _groupedSummary;

        public SynchronizationPageViewModel(INavigationService navigationService, ICommandFactory commandFactory,
            IUserManager userManager, ILemManager lemManager, IWorkPackageManager workPackageManager,
            IPersonManager personManager, IPopupHelper popupHelper,
            IMessagingHelper messagingHelper, ILoggerManager loggerManager, IDataSyncService dataSyncService,
            IAppSettingsHelper appSettings, IDisplayFormatHelper displayFormatHelper, IOperationHelper operation,
            IPicturesUploadSyncService picturesUploadSyncService,
            ITranslationService translationService, IContinuationHelper continuationHelper,
            IConstService consts, IAppService appService,
            IDiagnosticSyncService diagnosticSyncService, IDiagnosticService diagnosticService,
            IAuthenticationService authenticationService, IUserSyncService userSyncService,
            ISessionService sessionService, IScaffoldDataService scaffoldDataService,
            INetworkValidationHelper networkValidationHelper, ISyncStateService syncStateService,
            IConnectionStateService connectionStateService, IDeviceHelper deviceHelper, IPrivacyPolicyService privacyPolicyService)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService,
                operation)
        {
            _dataSyncService = dataSyncService;
            _picturesUploadSyncService = picturesUploadSyncService;
            _userManager = userManager;
            _appSettings = appSettings;
            _lemManager = lemManager;
            _workPackageManager = workPackageManager;
            _personManager = personManager;
            _displayFormatHelper = displayFormatHelper;
            _continuationHelper = continuationHelper;
            _consts = consts;
            _appService = appService;
            _diagnosticSyncService = diagnosticSyncService;
            _diagnosticService = diagnosticService;
            _authenticationService = authenticationService;
            _userSyncService = userSyncService;
            _sessionService = sessionService;
            _scaffoldDataService = scaffoldDataService;
            _networkValidationHelper = networkValidationHelper;
            _syncStateService = syncStateService;
            _connectionStateService = connectionStateService;
            _deviceHelper = deviceHelper;
            _privacyPolicyService = privacyPolicyService;

            // Sync starts only when the landing page sends this message. StartSynchronization
            // removes this subscription itself. The ExecAsync result is not awaited here, so the
            // logger pair brackets the dispatch only, not the whole run.
            MessagingHelper.Subscribe<LandingDetailViewModel>(this, MessagesTypes.StartSynchronization,
                sender => { 
                    _loggerManager.Start(); 
                    Operation.ExecAsync(StartSynchronization); 
                    _loggerManager.End(); 
                });

            // Keeps the screen-on flag tied to IndicatorRunning. Any change made through the
            // SyncState setter therefore also changes whether the screen may sleep.
            PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IndicatorRunning))
            {
                // The screen stays on while the indicator runs, for example during downloads and
                // counted uploads, and is released again in final states such as Synchronized or
                // SyncError.
                _deviceHelper.KeepScreenOn(IndicatorRunning);
            }
        }

        public SyncState SyncState
        {
            get => _syncState;
            set
            {
                // Each state sets the label, the indicator and cancel visibility before the state
                // is stored. States with no case, such as UploadPicturesPending, leave all three
                // as they were. Counted states format their label from ItemCounter and ItemsTotal,
                // so callers must set those first. For example, counter 3 and total 10 fill the
                // placeholders as 3 and 10.
                switch (value)
                {
                    case SyncState.CheckingInternetConnection:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_CheckingInternetConnection");
                        IndicatorRunning = true;
                        CancelVisibility = true;
                        break;
                    case SyncState.UserAuthentication:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_UserAuthentication");
                        IndicatorRunning = true;
                        CancelVisibility = true;
                        break;
                    case SyncState.CheckPrivacyPolicy:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_CheckingPrivacyPolicy");
                        IndicatorRunning = true;
                        CancelVisibility = true;
                        break;
                    case SyncState.PrivacyPolicyNotAccepted:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_PrivacyPolicyNotAccepted");
                        IndicatorRunning = false;
                        CancelVisibility = false;
                        break;
                    case SyncState.UserAuthenticationFailed:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_UserAuthenticationFailed");
                        IndicatorRunning = false;
                        CancelVisibility = false;
                        break;
                    case SyncState.DownloadPending:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Downloading");
                        IndicatorRunning = true;
                        CancelVisibility = true;
                        break;
                    case SyncState.Uploading:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Uploading");
                        IndicatorRunning = true;
                        CancelVisibility = true;
                        break;
                    case SyncState.UploadLemPending:
                        SyncLabel = string.Format(
                            TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_UploadingTimesheet{0}/{1}"), ItemCounter,
                            ItemsTotal);
                        IndicatorRunning = true;
                        CancelVisibility = true;
                        break;
                    case SyncState.UploadNotLinkedMovementPending:
                        SyncLabel = string.Format(
                            TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_UploadingMovement{0}/{1}"),
                            ItemCounter, ItemsTotal);
                        IndicatorRunning = true;
                        CancelVisibility = true;
                        break;
                    // While a cancel is pending the indicator keeps running and the cancel button
                    // is hidden, so a second cancel cannot be issued.
                    case SyncState.CancelPending:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Cancelling");
                        IndicatorRunning = true;
                        CancelVisibility = false;
                        break;
                    case SyncState.Synchronized:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Completed");
                        IndicatorRunning = false;
                        CancelVisibility = false;
                        break;
                    case SyncState.Cancelled:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Cancelled");
                        IndicatorRunning = false;
                        CancelVisibility = false;
                        break;
                    case SyncState.Timeout:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Timeout");
                        IndicatorRunning = false;
                        CancelVisibility = false;
                        break;
                    case SyncState.NoNetwork:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:Message_NoNetwork");
                        IndicatorRunning = false;
                        CancelVisibility = false;
                        break;
                    case SyncState.UserIsNotRegistered:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_UserIsNotRegistered");
                        IndicatorRunning = false;
                        CancelVisibility = false;
                        break;
                    case SyncState.Forbidden:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Forbidden");
                        IndicatorRunning = false;
                        CancelVisibility = false;
                        break;
                    case SyncState.SyncError:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_SynchronizationFailed");
                        IndicatorRunning = false;
                        CancelVisibility = false;
                        break;
                    case SyncState.SendingLogs:
                        SyncLabel = TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_SendingLogs");
                        IndicatorRunning = true;
                        CancelVisibility = false;
                        break;
                    case SyncState.UploadInspectionPending:
                        SyncLabel = string.Format(
                            TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_UploadingInspection{0}/{1}"),
                            ItemCounter, ItemsTotal);
                        IndicatorRunning = true;
                        CancelVisibility = true;
                        break;
                    case SyncState.UploadRequestPending:
                        SyncLabel = string.Format(
                            TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_UploadingRequest{0}/{1}"),
                            ItemCounter, ItemsTotal);
                        IndicatorRunning = true;
                        CancelVisibility = true;
                        break;
                }

                // The derived arrow properties have no setters and are computed from SyncState, so
                // their change notices are raised here by hand after the new state is stored.
                SetProperty(ref _syncState, value);
                OnPropertyChanged(nameof(DownloadArrowIsVisible));
                OnPropertyChanged(nameof(UploadArrowIsVisible));
                OnPropertyChanged(nameof(SyncArrowIsVisible));
            }
        }

        public ObservableCollection<SummaryItemGroupViewModel> GroupedSummary
        {
            // Created lazily so a binding never reads null before Synchronize assigns the summary.
            get => _groupedSummary ??= new ObservableCollection<SummaryItemGroupViewModel>();
            set => SetProperty(ref _groupedSummary, value);
        }

        public bool ShowSyncProcess
        {
            get => _showSyncProcess;
            set => SetProperty(ref _showSyncProcess, value);
        }

        /// <summary>
        /// The three arrow flags are mutually exclusive and exactly one is true. Download shows for
        /// DownloadPending, upload for the four counted upload states, and the sync arrow for every
        /// other state, including Uploading and UploadPicturesPending.
        /// </summary>
        public bool DownloadArrowIsVisible => SyncState == SyncState.DownloadPending;

        public bool UploadArrowIsVisible => SyncState == SyncState.UploadLemPending
                                            || SyncState == SyncState.UploadNotLinkedMovementPending
                                            || SyncState == SyncState.UploadInspectionPending
                                            || SyncState == SyncState.UploadRequestPending;

        public bool SyncArrowIsVisible => !(SyncState == SyncState.DownloadPending
                                            || SyncState == SyncState.UploadLemPending
                                            || SyncState == SyncState.UploadNotLinkedMovementPending
                                            || SyncState == SyncState.UploadInspectionPending
                                            || SyncState == SyncState.UploadRequestPending);

        public string SyncLabel
        {
            get => _syncLabel;
            set => SetProperty(ref _syncLabel, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public bool IndicatorRunning
        {
            get => _indicatorRunning;
            set => SetProperty(ref _indicatorRunning, value);
        }

        public bool CancelVisibility
        {
            get => _cancelVisibility;
            set => SetProperty(ref _cancelVisibility, value);
        }

        public string LastSyncDate
        {
            get
            {
                // The setting holds UTC ticks as text. A null key falls back to an empty key, and
                // a missing or unparsable value yields an empty string.
                var lastSyncDateUtcTicksStr = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS ?? string.Empty, string.Empty);
                if (!string.IsNullOrEmpty(lastSyncDateUtcTicksStr) && long.TryParse(lastSyncDateUtcTicksStr, out var lastSyncDateUtcTicksLong))
                {
                    // new DateTime(ticks) has an unspecified kind, which ToLocalTime treats as
                    // UTC. For example, 12:00 UTC becomes 14:00 on a device at UTC+2, then it is
                    // formatted with the current culture's short date and short time.
                    var lastSyncDate = new System.DateTime(lastSyncDateUtcTicksLong).ToLocalTime();
                    return lastSyncDate.ToShortDateString() + " " + lastSyncDate.ToShortTimeString();
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Checks only that the setting is present. It can be true while LastSyncDate returns
        /// empty, if the stored value does not parse as ticks.
        /// </summary>
        public bool LastSyncDateExists => _appSettings.AppSettingExists(_consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS ?? string.Empty);

        /// <summary>
        /// Private, but it raises change notices through SetProperty. It is read only by the
        /// SyncState setter when formatting counted labels.
        /// </summary>
        private int ItemCounter
        {
            get => _itemCounter;
            set => SetProperty(ref _itemCounter, value);
        }

        private int ItemsTotal
        {
            get => _itemsTotal;
            set => SetProperty(ref _itemsTotal, value);
        }

        /// <summary>
        /// Routes the cancel to the service doing the current work and then marks CancelPending.
        /// Data-sync states and CheckingInternetConnection go to the data sync service, picture
        /// upload to the picture service, and UserAuthentication to the user sync service. In any
        /// other state the command does nothing.
        /// </summary>
        public ICommand CancelSyncCommand =>
            _cancelSyncCommand ??= CommandFactory.CreateCommand(() =>
            {
                Operation.UserActionIgnoreIsBusy(() =>
                {
                    if (SyncState == SyncState.DownloadPending
                        || SyncState == SyncState.UploadLemPending
                        || SyncState == SyncState.UploadNotLinkedMovementPending
                        || SyncState == SyncState.CheckingInternetConnection
                        || SyncState == SyncState.UploadInspectionPending
                        || SyncState == SyncState.UploadRequestPending)
                    {
                        // Cancelling during CheckingInternetConnection has no running transfer to
                        // stop. The CancelPending it sets is checked in StartSynchronization after
                        // the connection checks, which then ends the pass as Cancelled.
                        _dataSyncService.Cancel();
                        SyncState = SyncState.CancelPending;
                    }
                    else if (SyncState == SyncState.UploadPicturesPending)
                    {
                        _picturesUploadSyncService.Cancel();
                        SyncState = SyncState.CancelPending;
                    }
                    else if (SyncState == SyncState.UserAuthentication)
                    {
                        _userSyncService.Cancel();
                        SyncState = SyncState.CancelPending;
                    }
                });
            });

        /// <summary>
        /// Base loading runs first, then a session token is created before any sync message can be
        /// handled on this page.
        /// </summary>
        public override async Task OnLoading()
        {
            _loggerManager.Start();
            await base.OnLoading();
            _sessionService.CreateToken();
            _loggerManager.End();
        }

        /// <summary>
        /// Back navigation is refused during download and counted uploads, where the user must
        /// cancel first. It is also refused while a cancel is still pending. In every other state,
        /// including the final states, the base back navigation runs.
        /// </summary>
        public override async Task OnBackButton()
        {
            _loggerManager.Start();
            if (SyncState == SyncState.DownloadPending
                || SyncState == SyncState.UploadLemPending
                || SyncState == SyncState.UploadNotLinkedMovementPending
                || SyncState == SyncState.UploadInspectionPending
                || SyncState == SyncState.UploadRequestPending)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Back_Synchronization"),
                    TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Back_YouMustCancelBeforeBack"),
                    TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Back_OK"));
            }
            else if (SyncState == SyncState.CancelPending)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Back_Synchronization"),
                    TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Back_WaitForCancellation"),
                    TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Back_OK"));
            }
            else
            {
                await base.OnBackButton();
            }
            _loggerManager.End();
        }

        private async Task StartSynchronization()
        {
            _loggerManager.Start();
            // Removed first so a repeated message from the landing page cannot start a second pass
            // while this one is running.
            MessagingHelper.Unsubscribe<LandingDetailViewModel>(this, MessagesTypes.StartSynchronization);
            _syncStateService.SynchronizationStarted();
            // This state shows the indicator and the cancel button during the network and server
            // checks.
            SyncState = SyncState.CheckingInternetConnection;

            // With network devices off the user stays on the page and sees the NoNetwork label.
            if (_connectionStateService.NetworkDevicesDisabled())
            {
                SyncState = SyncState.NoNetwork;
                _syncStateService.SynchronizationFinished();
                _loggerManager.End();
                return;
            }

            // When the server cannot be reached the page leaves through base.OnBackButton. That
            // call skips this class's override and its checks on the current state.
            if (!await _networkValidationHelper.CheckServerConnection())
            {
                IndicatorRunning = false;
                await base.OnBackButton();
                _syncStateService.SynchronizationFinished();
                _loggerManager.End();
                return;
            }

            if (await _diagnosticService.IsServerConnectionOfLowQualilty())
            {
                // The dialog offers try-again-later and continue-anyway. A true result is handled
                // as try later, which stops the indicator and leaves the page.
                var tryAgainLater = await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Title_WeakServerConnection"),
                    TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Weak_Server_Connection_WeakServerConnection"),
                    TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Weak_Server_Connection_TryAgainLater"),
                    TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Weak_Server_Connection_ContinueAnyway"));

                if (tryAgainLater)
                {
                    IndicatorRunning = false;
                    await base.OnBackButton();
                    _syncStateService.SynchronizationFinished();
                    _loggerManager.End();
                    return;
                }
            }

            // The cancel command may have set CancelPending while the awaits above were running.
            // This is the point where that request ends the pass before any sync work begins.
            if (SyncState == SyncState.CancelPending)
            {
                SyncState = SyncState.Cancelled;
                _syncStateService.SynchronizationFinished();
                _loggerManager.End();
                return;
            }

            // Each pass starts with a new summary, and both progress handlers are attached before
            // either service is asked to do work, so early progress is not lost.
            _summaryItems = new ObservableCollection<SummaryItemGroupViewModel>();
            _dataSyncService.WorkProgressChangedHandler = HandleSyncProgressChange;
            _picturesUploadSyncService.WorkProgressChangedHandler = HandlePictureUploadProgressChange;

            SyncState = SyncState.CheckPrivacyPolicy;

            // The wrapper reports failure through Success and an ErrorCode instead of throwing.
            // HandleErrorCode maps that code to a final SyncState.
            var downloadPrivacyPolicyResult = await _continuationHelper.ContinueOnErrorStructAsync(
                _privacyPolicyService.IsAccepted);
            if (!downloadPrivacyPolicyResult.Success) {
                await HandleErrorCode(downloadPrivacyPolicyResult);
                _syncStateService.SynchronizationFinished();
                _loggerManager.End();
                return;
            }

            // The pass ends here. The subscription is made before navigating so the privacy page's
            // StartSynchronization message, sent once the policy is handled, reruns the whole pass
            // from the network check.
            if (!downloadPrivacyPolicyResult.Value)
            {
                SyncState = SyncState.PrivacyPolicyNotAccepted;
                SubscribeMessageFromPrivacyPolicyPage();
                await NavigationService.GoToPrivacyPolicyPage();
                _syncStateService.SynchronizationFinished();
                _loggerManager.End();
                return;
            }

            SyncState = SyncState.UserAuthentication;

            // A call failure and a false result are told apart. Failures go through
            // HandleErrorCode, while false shows UserAuthenticationFailed with no navigation.
            var downloadUserResult =
                await _continuationHelper.ContinueOnErrorStructAsync(_authenticationService.AuthenticateUser);
            if (!downloadUserResult.Success)
            {
                await HandleErrorCode(downloadUserResult);
                _syncStateService.SynchronizationFinished();
                _loggerManager.End();
                return;
            }

            if (!downloadUserResult.Value)
            {
                SyncState = SyncState.UserAuthenticationFailed;
                _syncStateService.SynchronizationFinished();
                _loggerManager.End();
                return;
            }

            // Any failure inside Synchronize, including one from cancelling the data or picture
            // upload, is reported here and mapped by HandleErrorCode.
            var result =
                await _continuationHelper.ContinueOnErrorAsync(Synchronize);

            if (!result.Success)
            {
                await HandleErrorCode(result);
                _syncStateService.SynchronizationFinished();
                _loggerManager.End();
                return;
            }

            // Runs only after a successful pass, so the authenticated user's culture is applied
            // once its data is current.
            await ChangeCurrentLanguage(_userManager.CurrentUser
                .Culture);
            _syncStateService.SynchronizationFinished();
            _loggerManager.End();
        }

        /// <summary>
        /// Data sync always runs first, because HandleDataUploadComplete replaces the summary
        /// collection and picture results are then appended to it. The picture upload is skipped
        /// when there is nothing to upload.
        /// </summary>
        private async Task Synchronize()
        {
            _loggerManager.Start();
            
            var syncResult = await _dataSyncService.SyncAsync();
            await HandleDataUploadComplete(syncResult);

            if (await _picturesUploadSyncService.AnyPictureToUpload())
            {
                // No setter case exists for this state, so the label keeps its previous text until
                // the first picture progress callback overwrites it. The cancel command routes to
                // the picture service only in this state.
                SyncState = SyncState.UploadPicturesPending;
                var syncResultPictures = await _picturesUploadSyncService.UploadPicturesAsync(_userManager.CurrentUser.Id);
                await HandlePictureUploadComplete(syncResultPictures);
            }

            //all synchronization is done
            SyncState = SyncState.SendingLogs;
            // The result is discarded, so a failed log send neither fails the pass nor stops it
            // reaching Synchronized.
            await _continuationHelper.ContinueOnErrorAsync(_diagnosticSyncService.SendLogs);
            SyncState = SyncState.Synchronized;
            // The pass's collection itself is published. Later edits to _summaryItems would
            // therefore show in the bound view.
            GroupedSummary = _summaryItems;
            
            // PrepareSummary never returns null. The check only guards the case where
            // HandleDataUploadComplete did not replace the collection.
            var summaryContainsData = _summaryItems != null && _summaryItems.Any();
            if (summaryContainsData)
            {
                // Only a non-empty summary switches the page into summary mode with a new title, a
                // white background and the sync process panel shown.
                Page.Title = TranslationService.GetText("group:Mobile_Main;key:SyncSummaryPage_Summary");
                Page.BackgroundColor = MauiConsts.Colors.White.Color;
                ShowSyncProcess = summaryContainsData;
            }

            // Sent on every successful pass, even with an empty summary, so listeners can tell the
            // pass finished.
            MessagingHelper.SendMessage<SynchronizationPageViewModel, ObservableCollection<SummaryItemGroupViewModel>>(
                this, MessagesTypes.SummaryPageShown, _summaryItems);
            _loggerManager.End();
        }

        /// <summary>
        /// Runs right after the data sync. The last-sync properties are re-notified so the view
        /// reads them again from settings, and _summaryItems is replaced by the data summary.
        /// </summary>
        private async Task HandleDataUploadComplete(SyncOperationResult syncResult)
        {
            _loggerManager.Start();

            _lemManager.ResetLast();
            OnPropertyChanged(nameof(LastSyncDate));
            OnPropertyChanged(nameof(LastSyncDateExists));
            _summaryItems = await PrepareSummary(syncResult.SyncSummaryItems);

            _loggerManager.End();
        }

        private async Task HandlePictureUploadComplete(SyncOperationResult syncResult)
        {
            _loggerManager.Start();

            var pictureSummaryItems = await PrepareSummary(syncResult.SyncSummaryItems);
            // Appends to the collection built by HandleDataUploadComplete, so picture groups
            // follow the data groups.
            foreach (var item in pictureSummaryItems) _summaryItems.Add(item);


            _loggerManager.End();
        }

        /// <summary>
        /// Callback from the data sync service. Payloads that are not ISyncProgressInfo are
        /// ignored. Counts are stored before the state because the SyncState setter formats the
        /// counted labels from them; for example, item 2 of 5 inspections gives counter 2 and total
        /// 5, then UploadInspectionPending.
        /// </summary>
        private void HandleSyncProgressChange(object info)
        {
            if (info is not ISyncProgressInfo syncProgressInfo)
                return;

            switch (syncProgressInfo.SyncStep)
            {
                // UploadFinished leaves the current state and label as they are.
                case SyncStep.UploadFinished:
                    break;
                case SyncStep.Downloading:
                    SyncState = SyncState.DownloadPending;
                    break;
                // DownloadFinished and Uploading both map to the uncounted Uploading state, until
                // a counted step reports its own progress.
                case SyncStep.DownloadFinished:
                case SyncStep.Uploading:
                    SyncState = SyncState.Uploading;
                    break;
                case SyncStep.LemUploadPending:
                    ItemsTotal = syncProgressInfo.ItemsTotal;
                    ItemCounter = syncProgressInfo.ItemNumber;
                    SyncState = SyncState.UploadLemPending;
                    break;
                case SyncStep.NotLinkedMovementUploadPending:
                    ItemsTotal = syncProgressInfo.ItemsTotal;
                    ItemCounter = syncProgressInfo.ItemNumber;
                    SyncState = SyncState.UploadNotLinkedMovementPending;
                    break;
                case SyncStep.InspectionUploadPending:
                    ItemsTotal = syncProgressInfo.ItemsTotal;
                    ItemCounter = syncProgressInfo.ItemNumber;
                    SyncState = SyncState.UploadInspectionPending;
                    break;
                case SyncStep.RequestUploadPending:
                    ItemsTotal = syncProgressInfo.ItemsTotal;
                    ItemCounter = syncProgressInfo.ItemNumber;
                    SyncState = SyncState.UploadRequestPending;
                    break;
            }
        }

        /// <summary>
        /// Callback from the picture service. It writes only the label with item number and total,
        /// leaving SyncState at UploadPicturesPending and ItemCounter and ItemsTotal untouched.
        /// </summary>
        private void HandlePictureUploadProgressChange(object info)
        {
            if (info is not ISyncProgressInfo syncProgressInfoPicture)
                return;

            SyncLabel = string.Format(TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_UploadingPhoto{0}/{1}"),
                syncProgressInfoPicture.ItemNumber, syncProgressInfoPicture.ItemsTotal);
        }

        /// <summary>
        /// Builds one group per sync step, in input order, and returns an empty collection for null
        /// input. A step adds child items only for work package and movement validation results.
        /// Other result types, and steps with no validation list, give a group with just the step's
        /// label and error.
        /// </summary>
        private async Task<ObservableCollection<SummaryItemGroupViewModel>> PrepareSummary(
            List<OperationStepInfo> syncSummaryItems)
        {
            _loggerManager.Start();
            var summaryItems = new ObservableCollection<SummaryItemGroupViewModel>();
            if (syncSummaryItems == null)
            {
                _loggerManager.End();
                return summaryItems;
            }

            foreach (var step in syncSummaryItems)
            {
                var groupItem = new SummaryItemGroupViewModel
                {
                    Label = step.Label,
                    ErrorMessage = step.ErrorMessage
                };

                if (step.ValidationResultList == null)
                {
                    summaryItems.Add(groupItem);
                    continue;
                }

                // Each work package result gets its display label looked up once. Every non-empty
                // error message then becomes its own child item under that label, so one result
                // can yield several items.
                var workPackageValidationResultList = step.ValidationResultList
                    .Where(x => x is WorkPackageSyncValidationResult).ToList();
                if (workPackageValidationResultList.Any())
                {
                    foreach (var validationResult in workPackageValidationResultList)
                    {
                        var workPackageValidationResult = validationResult as WorkPackageSyncValidationResult;
                        var workPackageLabel =
                            await _displayFormatHelper.GetWorkPackageToDisplay(_workPackageManager,
                                _scaffoldDataService, workPackageValidationResult.WorkPackageId);

                        // For example, a percent error produces "<Scaffold text>: <scaffold
                        // label>. <Percent error text>: <message>", with both fixed parts taken
                        // from translations.
                        if (!string.IsNullOrEmpty(workPackageValidationResult.PercentErrorMessage))
                            groupItem.Add(new SummaryItemViewModel
                            {
                                Label = workPackageLabel,
                                ErrorMessage =
                                    TranslationService.GetText(
                                        "group:Mobile_Main;key:SynchronizationPage_Summary_Scaffold") + ": " +
                                    workPackageValidationResult.ScaffoldLabel + ". " +
                                    TranslationService.GetText(
                                        "group:Mobile_Main;key:SynchronizationPage_Summary_PercentErrorMessage") + ": " +
                                    workPackageValidationResult.PercentErrorMessage
                            });

                        if (!string.IsNullOrEmpty(workPackageValidationResult.CostCode1ErrorMessage))
                            groupItem.Add(new SummaryItemViewModel
                            {
                                Label = workPackageLabel,
                                ErrorMessage =
                                    TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Summary_CostCodeErrorMessage") +
                                    ": " + workPackageValidationResult.CostCode1ErrorMessage
                            });
                        if (!string.IsNullOrEmpty(workPackageValidationResult.CostCode2ErrorMessage))
                            groupItem.Add(new SummaryItemViewModel
                            {
                                Label = workPackageLabel,
                                ErrorMessage =
                                    TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Summary_CostCodeErrorMessage") +
                                    ": " + workPackageValidationResult.CostCode2ErrorMessage
                            });
                        if (!string.IsNullOrEmpty(workPackageValidationResult.CostCode3ErrorMessage))
                            groupItem.Add(new SummaryItemViewModel
                            {
                                Label = workPackageLabel,
                                ErrorMessage =
                                    TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Summary_CostCodeErrorMessage") +
                                    ": " + workPackageValidationResult.CostCode3ErrorMessage
                            });
                        // The status entry adds the scaffold's current status between the scaffold
                        // label and the status error.
                        if (!string.IsNullOrEmpty(workPackageValidationResult.StatusErrorMessage))
                            groupItem.Add(new SummaryItemViewModel
                            {
                                Label = workPackageLabel,
                                ErrorMessage =
                                    TranslationService.GetText(
                                        "group:Mobile_Main;key:SynchronizationPage_Summary_Scaffold") + ": " +
                                    workPackageValidationResult.ScaffoldLabel + ". " +
                                    TranslationService.GetText(
                                        "group:Mobile_Main;key:SynchronizationPage_Summary_CurrentStatus") + ": " +
                                    workPackageValidationResult.ScaffoldCurrentStatus + ". " +
                                    TranslationService.GetText(
                                        "group:Mobile_Main;key:SynchronizationPage_Summary_StatusErrorMessage") + ": " +
                                    workPackageValidationResult.StatusErrorMessage
                            });
                        if (!string.IsNullOrEmpty(workPackageValidationResult.RequisitionErrorMessage))
                            groupItem.Add(new SummaryItemViewModel
                            {
                                Label = workPackageLabel,
                                ErrorMessage =
                                    TranslationService.GetText(
                                        "group:Mobile_Main;key:SynchronizationPage_Summary_Scaffold") + ": " +
                                    workPackageValidationResult.ScaffoldLabel + ". " +
                                    TranslationService.GetText(
                                        "group:Mobile_Main;key:SynchronizationPage_Summary_RequisitionErrorMessage") + ": " +
                                    workPackageValidationResult.RequisitionErrorMessage
                            });

                        if (!string.IsNullOrEmpty(workPackageValidationResult.WorkTypeErrorMessage))
                            groupItem.Add(new SummaryItemViewModel
                            {
                                Label = workPackageLabel,
                                ErrorMessage =
                                    TranslationService.GetText(
                                        "group:Mobile_Main;key:SynchronizationPage_Summary_Scaffold") + ": " +
                                    workPackageValidationResult.ScaffoldLabel + ". " +
                                    TranslationService.GetText(
                                        "group:Mobile_Main;key:SynchronizationPage_Summary_WorkTypeErrorMessage") + ": " +
                                    workPackageValidationResult.WorkTypeErrorMessage
                            });

                        // Adds one item per worker-hours entry, with the worker's display name and
                        // formatted hours filled into the translated pattern. A null or empty list
                        // adds nothing.
                        if (workPackageValidationResult.WorkerHoursValidationInfoList != null &&
                            workPackageValidationResult.WorkerHoursValidationInfoList.Any())
                            foreach (var wh in workPackageValidationResult.WorkerHoursValidationInfoList)
                            {
                                var name =
                                    await _displayFormatHelper.GetWorkerNameToDisplay(_personManager, wh.PersonId);
                                var msg = string.Format(TranslationService.GetText(
                                        "group:Mobile_Main;key:SynchronizationPage_Worker{0}{1}"),
                                    name, _displayFormatHelper.GetWorkerHoursToDisplay(wh));
                                groupItem.Add(new SummaryItemViewModel
                                    {Label = workPackageLabel, ErrorMessage = msg});
                            }
                    }
                }

                var movementValidationResultList = step.ValidationResultList
                    .Where(x => x is MovementSyncValidationResult).ToList();
                if (movementValidationResultList.Any())
                {
                    foreach (var validationResult in movementValidationResultList)
                    {
                        var movementValidationResult = validationResult as MovementSyncValidationResult;
                        // Valid movements add nothing. Invalid ones add one item per article
                        // quantity result, showing the article id and quantity.
                        if (!movementValidationResult.IsValid &&
                            movementValidationResult.ArticleQuantityValidationResultList != null)
                        {
                            foreach (var av in movementValidationResult.ArticleQuantityValidationResultList)
                            {
                                groupItem.Add(new SummaryItemViewModel
                                {
                                    Label = string.Format(TranslationService.GetText(
                                            "group:Mobile_Main;key:SynchronizationPage_Article{0}"),
                                        av.ArticlesOfMovementId),
                                    ErrorMessage = string.Format(TranslationService.GetText(
                                            "group:Mobile_Main;key:SynchronizationPage_QuantityOnScaffold{0}"),
                                        av.Quantity)
                                });
                            }
                        }
                    }
                }

                // The group is added even when no child items were produced, so every step appears
                // in the summary.
                summaryItems.Add(groupItem);
            }

            _loggerManager.End();
            return summaryItems;
        }

        /// <summary>
        /// Maps a failed operation to a final SyncState. UserIsNotRegistered and
        /// UserRemovedFromJobsite also open the change-jobsite page, and InvalidVersion resets the
        /// app compatibility flag. Forbidden, UserRemovedFromJobsite and InvalidVersion all show
        /// the Forbidden label, and any unlisted code shows SyncError.
        /// </summary>
        private async Task HandleErrorCode(OperationResult result)
        {
            _loggerManager.Start();
            switch (result.ErrorCode)
            {
                case ErrorCode.OperationCancelled:
                    SyncState = SyncState.Cancelled;
                    break;
                case ErrorCode.Timeout:
                    SyncState = SyncState.Timeout;
                    break;
                case ErrorCode.NetworkNotEnabled:
                case ErrorCode.InternetConnectionProblem:
                    SyncState = SyncState.NoNetwork;
                    break;
                case ErrorCode.UserIsNotRegistered:
                    SyncState = SyncState.UserIsNotRegistered;
                    await NavigationService.GoToChangeJobsitePage();
                    break;
                case ErrorCode.UserRemovedFromJobsite:
                    SyncState = SyncState.Forbidden;
                    await NavigationService.GoToChangeJobsitePage();
                    break;
                case ErrorCode.Forbidden:
                    SyncState = SyncState.Forbidden;
                    break;
                case ErrorCode.InvalidVersion:
                    SyncState = SyncState.Forbidden;
                    await _appService.ResetAppCompatibilityVersionChanged();
                    break;
                default:
                    SyncState = SyncState.SyncError;
                    break;
            }
            _loggerManager.End();
        }

        /// <summary>
        /// A one-shot subscription. The handler removes itself after starting the pass again, so a
        /// later not-accepted result subscribes anew, and repeated messages do not stack up runs.
        /// </summary>
        private void SubscribeMessageFromPrivacyPolicyPage()
        {
            MessagingHelper.Subscribe<PrivacyPolicyPageViewModel>(this, MessagesTypes.StartSynchronization,
                sender =>
                {
                    _loggerManager.Start();
                    Operation.ExecAsync(StartSynchronization);
                    MessagingHelper.Unsubscribe<PrivacyPolicyPageViewModel>(this,
                        MessagesTypes.StartSynchronization);
                    _loggerManager.End();
                });
        }
    }
}
