/*
 * Runs one download sequence for a page and shows its progress. A StartDownload message from the
 * landing view model starts StartDownload, which checks the network and the server, checks
 * privacy-policy acceptance, authenticates the user and then downloads the data. Each step sets
 * DownloadState, whose setter turns the state into a translated label, a spinner flag and
 * cancel-button visibility. Failed steps go through HandleErrorCode, which maps error codes to
 * states and sometimes navigates away. Cancelling asks the running service to stop and sets
 * CancelPending, and the sequence checks for that state before the privacy-policy step. If the
 * policy is not accepted, the page waits for a StartDownload message from the privacy policy page
 * and then runs the whole sequence again.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Threading.Tasks;
using System;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.ViewModel.Common;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.ViewModel.Landing;
using ZalreTia.Interfaces.Communication;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.Interfaces;
using ZalreTia.ViewModel.PrivacyPolicy;
using static ZalreTia.CommonNoninjectables.Enums.MessagesTypes;

namespace ZalreTia.ViewModel.Download
{
	public class DownloadPageViewModel : PageViewModel
	{
		private readonly IConnectionStateService _connectionStateService;
		private readonly INetworkValidationHelper _networkValidationHelper;
		private readonly IDiagnosticService _diagnosticService;
		private readonly IDeviceHelper _deviceHelper;
		private readonly ILemManager _lemManager;
		private readonly IDataRetentionHelper _dataRetention;
		private readonly IDataDownloadService _dataDownloadService;
		private readonly IAppSettingsHelper _appSettings;
		private readonly IContinuationHelper _continuationHelper;
		private readonly IConstService _consts;
		private readonly IAuthenticationService _authenticationService;
		private readonly IUserManager _userManager;
		private readonly IAppService _appService;
		private readonly IUserSyncService _userSyncService;
		private readonly ISessionService _sessionService;
		private readonly IPrivacyPolicyService _privacyPolicyService;

		private ICommand _cancelSyncCommand;
		private ICommand _retryCommand;

		private string _syncLabel;
		private string _syncStatusAutomationId;
		private string _errorMessage;
		private bool _indicatorRunning;
		private bool _cancelVisibility;
		/// <summary>
		/// Backing field for DownloadState. Write to it only through the property, so that the
		/// label, spinner and cancel flags stay in step with the state.
		/// </summary>
		private SyncState _downloadState;

		public DownloadPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, ILemManager lemManager, IPopupHelper popupHelper,
			IMessagingHelper messagingHelper, ILoggerManager loggerManager, IDataDownloadService dataDownloadService, IAppSettingsHelper appSettings, IOperationHelper operation, ITranslationService translationService,
			IContinuationHelper continuationHelper, IConstService consts, IAuthenticationService authenticationService, IUserManager userManager, IAppService appService, IUserSyncService userSyncService,
			ISessionService sessionService, IConnectionStateService connectionStateService, INetworkValidationHelper networkValidationHelper, IDiagnosticService diagnosticService, IDeviceHelper deviceHelper, IDataRetentionHelper dataRetention, IPrivacyPolicyService privacyPolicyService)
			: base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
		{
			_dataDownloadService = dataDownloadService;
			_appSettings = appSettings;
			_lemManager = lemManager;
			_continuationHelper = continuationHelper;
			_consts = consts;
			_authenticationService = authenticationService;
			_userManager = userManager;
			_appService = appService;
			_userSyncService = userSyncService;
			_sessionService = sessionService;

			_connectionStateService = connectionStateService;
			_networkValidationHelper = networkValidationHelper;
			_diagnosticService = diagnosticService;
			_deviceHelper = deviceHelper;
			_dataRetention = dataRetention;
			_privacyPolicyService = privacyPolicyService;

			// The handler starts StartDownload through Operation.ExecAsync and does not await it,
			// so the End log entry only marks the launch. StartDownload removes this subscription
			// as its first step, so later landing messages do not start a second run.
			MessagingHelper.Subscribe<LandingDetailViewModel>(this, MessagesTypes.StartDownload, (LandingDetailViewModel sender) =>
			{
				_loggerManager.Start();
				Operation.ExecAsync(StartDownload);
				_loggerManager.End();
			}, null);

			// The view model listens to its own PropertyChanged so that every change to
			// IndicatorRunning reaches the device helper.
			PropertyChanged += OnPropertyChanged;
		}

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == nameof(IndicatorRunning))
			{
				// The screen is kept on exactly while the spinner runs, and it is released as soon
				// as the spinner stops.
				_deviceHelper.KeepScreenOn(IndicatorRunning);
			}
		}

		public SyncState DownloadState
		{
			get { return _downloadState; }
			// The label and the flags are set before the state is stored, so bindings see the new
			// label before DownloadState itself changes. Any value not listed in the switch stores
			// the state but leaves the label and flags as they were.
			set
			{
				switch (value)
				{
					case SyncState.CheckingInternetConnection:
						SyncLabel = TranslationService.GetText("group:Mobile_Download;key:DownloadPage_CheckingInternetConnection");
						IndicatorRunning = true;
						CancelVisibility = true;
						break;

					case SyncState.UserAuthentication:
						SyncLabel = TranslationService.GetText("group:Mobile_Main;key:DownloadPage_UserAuthentication");
						IndicatorRunning = true;
						CancelVisibility = true;
						break;

					case SyncState.UserAuthenticationFailed:
						SyncLabel = TranslationService.GetText("group:Mobile_Main;key:DownloadPage_UserAuthenticationFailed");
						IndicatorRunning = false;
						CancelVisibility = false;
						break;
					case SyncState.CheckPrivacyPolicy:
						SyncLabel = TranslationService.GetText("group:Mobile_Main;key:DownloadPage_CheckingPrivacyPolicy");
						IndicatorRunning = true;
						CancelVisibility = true;
						break;
					case SyncState.PrivacyPolicyNotAccepted:
						SyncLabel = TranslationService.GetText("group:Mobile_Main;key:DownloadPage_PrivacyPolicyNotAccepted");
						IndicatorRunning = false;
						CancelVisibility = false;
						break;

					case SyncState.DownloadPending:
						SyncLabel = TranslationService.GetText("group:Mobile_Download;key:DownloadPage_Downloading");
						IndicatorRunning = true;
						CancelVisibility = true;
						break;

					// The spinner keeps running while the cancel button is hidden, so a second
					// cancel cannot be requested while the first is still pending.
					case SyncState.CancelPending:
						SyncLabel = TranslationService.GetText("group:Mobile_Download;key:DownloadPage_Cancelling");
						IndicatorRunning = true;
						CancelVisibility = false;
						break;

					case SyncState.Downloaded:
						SyncLabel = TranslationService.GetText("group:Mobile_Download;key:DownloadPage_Completed");
						IndicatorRunning = false;
						CancelVisibility = false;
						// Only Downloaded sets this automation id, and no other state in this
						// setter resets it.
						SyncStatusAutomationId = "SyncStatusAutomationId_Completed";
						break;

					case SyncState.Cancelled:
						SyncLabel = TranslationService.GetText("group:Mobile_Download;key:DownloadPage_Cancelled");
						IndicatorRunning = false;
						CancelVisibility = false;
						break;

					case SyncState.Timeout:
						SyncLabel = TranslationService.GetText("group:Mobile_Main;key:DownloadPage_Timeout");
						IndicatorRunning = false;
						CancelVisibility = false;
						break;

					case SyncState.NoNetwork:
						SyncLabel = TranslationService.GetText("group:Mobile_Main;key:Message_NoNetwork");
						IndicatorRunning = false;
						CancelVisibility = false;
						break;

					case SyncState.UserIsNotRegistered:
						SyncLabel = TranslationService.GetText("group:Mobile_Main;key:DownloadPage_UserIsNotRegistered");
						IndicatorRunning = false;
						CancelVisibility = false;
						break;

					case SyncState.Forbidden:
						SyncLabel = TranslationService.GetText("group:Mobile_Main;key:DownloadPage_Forbidden");
						IndicatorRunning = false;
						CancelVisibility = false;
						break;

					case SyncState.SyncError:
						SyncLabel = TranslationService.GetText("group:Mobile_Download;key:DownloadPage_DownloadingFailed");
						IndicatorRunning = false;
						CancelVisibility = false;
						break;
				}

				SetProperty(ref _downloadState, value);
				// ShowRetry is computed from DownloadState and has no setter, so its change has to
				// be raised here. This notification is raised even when the state did not change.
				OnPropertyChanged(nameof(ShowRetry)); // Notify when DownloadState changes
			}
		}

		public string SyncLabel
		{
			get { return _syncLabel; }
			set { SetProperty(ref _syncLabel, value); }
		}

		public string SyncStatusAutomationId
		{
			get { return _syncStatusAutomationId; }
			set { SetProperty(ref _syncStatusAutomationId, value); }
		}

		public string ErrorMessage
		{
			get { return _errorMessage; }
			set { SetProperty(ref _errorMessage, value); }
		}

		public bool IndicatorRunning
		{
			get { return _indicatorRunning; }
			set { SetProperty(ref _indicatorRunning, value); }
		}

		public bool CancelVisibility
		{
			get { return _cancelVisibility; }
			set { SetProperty(ref _cancelVisibility, value); }
		}

		/// <summary>
		/// Retry is offered only after Cancelled or SyncError. Timeout, NoNetwork and the other
		/// failure states leave it hidden.
		/// </summary>
		public bool ShowRetry => DownloadState == SyncState.Cancelled || DownloadState == SyncState.SyncError;


		public string LastSyncDate
		{
			get
			{
				// The setting holds DateTime ticks stored as a string. A missing key falls back to
				// an empty string, which makes the getter return String.Empty.
				var lastSyncDateTicksString = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS ?? "", "");

				if (!string.IsNullOrEmpty(lastSyncDateTicksString))
				{
					if (long.TryParse(lastSyncDateTicksString, out long lastSyncDateTicks))
					{
						// new DateTime(ticks) has an unspecified Kind, and ToLocalTime treats that
						// as UTC. So the stored UTC ticks are shown in local time, as a short date
						// and a short time joined by a space.
						var lastSyncDateTime = new DateTime(lastSyncDateTicks).ToLocalTime();
						return lastSyncDateTime.ToShortDateString() + " " + lastSyncDateTime.ToShortTimeString();
					}
				}

				// This is also the result for a value that does not parse as a long, for example
				// "abc".
				return String.Empty;
			}
		}

		/// <summary>
		/// This checks only that the key exists. It can therefore be true while LastSyncDate is
		/// empty, if the stored value does not parse.
		/// </summary>
		public bool LastSyncDateExists => _appSettings.AppSettingExists(_consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS ?? "");

		public ICommand CancelSyncCommand
		{
			get
			{
				// The command is created on first access and reused after that.
				return _cancelSyncCommand ?? (_cancelSyncCommand = CommandFactory.CreateCommand(() =>
				{
					_loggerManager.Start();
					Operation.UserActionIgnoreIsBusy(() =>
					{
						// Cancel acts only where a cancellable call may be running. The download
						// service is cancelled during CheckingInternetConnection and
						// DownloadPending, and the user sync service during UserAuthentication. In
						// every other state, including CheckPrivacyPolicy, pressing cancel does
						// nothing.
						if (DownloadState == SyncState.DownloadPending || DownloadState == SyncState.CheckingInternetConnection)
						{
							_dataDownloadService.Cancel();
							// When this happens during the connection checks, StartDownload sees
							// CancelPending after those checks and ends in Cancelled instead of
							// continuing.
							DownloadState = SyncState.CancelPending;
						}
						else if (DownloadState == SyncState.UserAuthentication)
						{
							_userSyncService.Cancel();
							DownloadState = SyncState.CancelPending;
						}
					});

					_loggerManager.End();
				}));
			}
		}

		public override async Task OnLoading()
		{
			_loggerManager.Start();

			await base.OnLoading();

			// A session token is created after the base loading has finished.
			_sessionService.CreateToken();

			_loggerManager.End();
		}

		public override async Task OnBackButton()
		{
			_loggerManager.Start();

			// Leaving the page is blocked while the download or the connection check runs, and
			// also while a cancel is pending. The user is told to cancel or to wait first.
			if (DownloadState == SyncState.DownloadPending || DownloadState == SyncState.CheckingInternetConnection)
			{
				await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Download;key:DownloadPage_Message_SynchronizationTitle"), TranslationService.GetText("group:Mobile_Download;key:DownloadPage_Message_YouMustCancelBeforeBack"), "OK");
			}
			else if (DownloadState == SyncState.CancelPending)
			{
				await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Download;key:DownloadPage_Message_SynchronizationTitle"), TranslationService.GetText("group:Mobile_Download;key:DownloadPage_Message_WaitForCancellation"), "OK");
			}
			else
			{
				await base.OnBackButton();
			}

			_loggerManager.End();
		}

		private async Task StartDownload()
		{
			_loggerManager.Start();

			MessagingHelper.Unsubscribe<LandingDetailViewModel>(this, MessagesTypes.StartDownload);

			DownloadState = SyncState.CheckingInternetConnection;
			// The progress handler is attached before any step runs, so that download progress can
			// switch the state to DownloadPending.
			_dataDownloadService.WorkProgressChangedHandler = HandleDownloadProgressChange;

			// If network devices are disabled, the run stops in NoNetwork without trying the
			// server.
			if (_connectionStateService.NetworkDevicesDisabled())
			{
				DownloadState = SyncState.NoNetwork;
				_loggerManager.End();
				return;
			}

			if (!await _networkValidationHelper.CheckServerConnection())
			{
				IndicatorRunning = false;
				// This calls the base back action directly. The override in this class would
				// refuse to leave, because the state is still CheckingInternetConnection.
				await base.OnBackButton();
				_loggerManager.End();
				return;
			}

			if (await _diagnosticService.IsServerConnectionOfLowQualilty())
			{
				var result = await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Title_WeakServerConnection"),
					TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Weak_Server_Connection_WeakServerConnection"),
					TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Weak_Server_Connection_TryAgainLater"),
					TranslationService.GetText("group:Mobile_Main;key:SynchronizationPage_Message_Weak_Server_Connection_ContinueAnyway"));

				// A true result leaves the page in the same way as an unreachable server. A false
				// result goes on with the download.
				if (result)
				{
					IndicatorRunning = false;
					await base.OnBackButton();
					_loggerManager.End();
					return;
				}
			}

			// A cancel pressed during the checks is turned into Cancelled here, because no
			// download has started yet.
			if (DownloadState == SyncState.CancelPending)
			{
				DownloadState = SyncState.Cancelled;
				_loggerManager.End();
				return;
			}

			DownloadState = SyncState.CheckPrivacyPolicy;
			// ContinueOnErrorStructAsync wraps the call into a result with Success, ErrorCode and
			// Value. A failure is routed to HandleErrorCode and is not thrown.
			var isPrivacyPolicyStructResult = await _continuationHelper.ContinueOnErrorStructAsync(_privacyPolicyService.IsAccepted);

			if (!isPrivacyPolicyStructResult.Success)
			{
				await HandleErrorCode(isPrivacyPolicyStructResult);
				_loggerManager.End();
				return;
			}

			// When the policy is not accepted, this run ends here. The subscription restarts
			// StartDownload from the beginning once the privacy policy page sends StartDownload.
			if (!isPrivacyPolicyStructResult.Value)
			{
                DownloadState = SyncState.PrivacyPolicyNotAccepted;
                SubscribeMessageFromPrivacyPolicyPage();
                await NavigationService.GoToPrivacyPolicyPage();
				_loggerManager.End();
				return;
			}

			DownloadState = SyncState.UserAuthentication;
			var authenticationStructResult = await _continuationHelper.ContinueOnErrorStructAsync(_authenticationService.AuthenticateUser);

			if (!authenticationStructResult.Success)
			{
				await HandleErrorCode(authenticationStructResult);
				_loggerManager.End();
				return;
			}

			// Success with a false value means the call worked but the user was rejected. This is
			// a different outcome from an error code.
			if (authenticationStructResult.Value == false)
			{
				DownloadState = SyncState.UserAuthenticationFailed;
				_loggerManager.End();
				return;
			}

			// No state is set before the download. DownloadPending comes from the progress handler
			// once the service reports the Downloading step.
			var downloadStruct = await _continuationHelper.ContinueOnErrorStructAsync(_dataDownloadService.DownloadAsync);

			if (!downloadStruct.Success)
			{
				await HandleErrorCode(downloadStruct);
				_loggerManager.End();
				return;
			}

			// The sync dates are saved and the language is switched to the user's culture before
			// the state becomes Downloaded. A slow step here therefore keeps the download state
			// showing.
			await SaveSyncDates(downloadStruct.Value);
			await ChangeCurrentLanguage(_userManager.CurrentUser.Culture);

			DownloadState = SyncState.Downloaded;
			ResetLastLem();

			_loggerManager.End();
		}

		

		/// <summary>
		/// Maps a failed result to a page state. Both network error codes become NoNetwork, and any
		/// code not listed becomes SyncError, which is the only error state that shows retry.
		/// </summary>
		private async Task HandleErrorCode(OperationResult result)
		{
			_loggerManager.Start();

			switch (result.ErrorCode)
			{
				case ErrorCode.OperationCancelled:
					DownloadState = SyncState.Cancelled;
					break;
				case ErrorCode.Timeout:
					DownloadState = SyncState.Timeout;
					break;
				case ErrorCode.NetworkNotEnabled:
				case ErrorCode.InternetConnectionProblem:
					DownloadState = SyncState.NoNetwork;
					break;
				case ErrorCode.UserIsNotRegistered:
					DownloadState = SyncState.UserIsNotRegistered;
					// The state is set before navigating, so the page already shows the reason
					// when the jobsite page opens.
					await NavigationService.GoToChangeJobsitePage();
					break;
				case ErrorCode.UserRemovedFromJobsite:
					DownloadState = SyncState.Forbidden;
					await NavigationService.GoToChangeJobsitePage();
					break;
				case ErrorCode.Forbidden:
					DownloadState = SyncState.Forbidden;
					break;
				// An invalid version is shown as Forbidden, and the app service is also asked to
				// reset its compatibility-version flag.
				case ErrorCode.InvalidVersion:
					DownloadState = SyncState.Forbidden;
					await _appService.ResetAppCompatibilityVersionChanged();
					break;
				default:
					DownloadState = SyncState.SyncError;
					break;
			}

			_loggerManager.End();
		}

		private void ResetLastLem()
		{
			_lemManager.ResetLast();
		}

		private async Task SaveSyncDates(DateTime syncDateTime)
		{
			_loggerManager.Start();

			// After the dates are saved, both date properties are raised, because they read the
			// settings on every get and have no setters of their own.
			await _dataRetention.SaveSyncDates(syncDateTime);

			// Notify UI of date change
			OnPropertyChanged(nameof(LastSyncDate));
			OnPropertyChanged(nameof(LastSyncDateExists));
			_loggerManager.End();
		}

		#region Events
		void HandleDownloadProgressChange(object info)
		{
			// Only ISyncProgressInfo reports for the Downloading step change the state. Any other
			// report is ignored.
			if (info is ISyncProgressInfo syncInfo && syncInfo.SyncStep == SyncStep.Downloading)
			{
				DownloadState = SyncState.DownloadPending;
			}
		}

        #endregion

        /// <summary>
        /// A one-shot subscription: the handler starts a new run and then removes itself, so each
        /// message from the privacy policy page starts at most one run.
        /// </summary>
        private void SubscribeMessageFromPrivacyPolicyPage()
        {
            MessagingHelper.Subscribe<PrivacyPolicyPageViewModel>(this, MessagesTypes.StartDownload,
                (PrivacyPolicyPageViewModel sender) =>
                {
                    _loggerManager.Start();
                    Operation.ExecAsync(StartDownload);
                    MessagingHelper.Unsubscribe<PrivacyPolicyPageViewModel>(this, MessagesTypes.StartDownload);
                    _loggerManager.End();
                },
                null);
        }
    }
}
