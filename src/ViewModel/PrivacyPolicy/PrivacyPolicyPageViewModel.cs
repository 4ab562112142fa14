/*
 * Drives the privacy policy page, where the user can view the policy or accept it. Accepting runs
 * the service's Accept through the continuation helper, which yields a result struct with a
 * success flag and an error code. On success, the page asks for download and synchronization to
 * start and goes back. On failure, the error code decides whether to show a network message, reset
 * the app compatibility version or show a general error. Viewing shows an information popup when
 * the service reports the policy could not be retrieved.
 */
namespace ZalreTia.ViewModel.PrivacyPolicy;

using System.Windows.Input;
using CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using Common;
using CommonNoninjectables.Classes;
using Microsoft.Maui;

public class PrivacyPolicyPageViewModel : PageViewModel
{
    private readonly IDeviceHelper _deviceHelper;
    private readonly IPrivacyPolicyService _privacyPolicyService;
    private readonly IContinuationHelper _continuationHelper;
    private readonly IAppService _appService;
    /// <summary>
    /// Negative top offset computed in OnAppearing from the screen size.
    /// </summary>
    private Thickness _topMargin;
    private ICommand? _acceptCommand;
    private ICommand? _viewCommand;
    private bool _indicatorRunning;
    /// <summary>
    /// Text that shows why accepting failed; HandleSyncResult sets it.
    /// </summary>
    private string _infoLabel;

    public PrivacyPolicyPageViewModel(
        INavigationService navigationService,
        ICommandFactory commandFactory,
        IPopupHelper popupHelper,
        IMessagingHelper messagingHelper,
        ILoggerManager loggerManager,
        ITranslationService translationService,
        IOperationHelper operation,
        IDeviceHelper deviceHelper,
        IPrivacyPolicyService privacyPolicyService,
        IContinuationHelper continuationHelper,
        IAppService appService)
        : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService,
            operation)
    {
        _deviceHelper = deviceHelper;
        _privacyPolicyService = privacyPolicyService;
        _continuationHelper = continuationHelper;
        _appService = appService;
    }

    public string InfoLabel
    {
        get => _infoLabel;
        set => SetProperty(ref _infoLabel, value);
    }

    public bool IndicatorRunning
    {
        get => _indicatorRunning;
        set => SetProperty(ref _indicatorRunning, value);
    }

    public Thickness TopMargin
    {
        get => _topMargin;
        private set => SetProperty(ref _topMargin, value);
    }

    public ICommand AcceptCommand => _acceptCommand ??= CommandFactory.CreateCommand(() =>
    {
        // The indicator is switched on before the async work is queued, and it is cleared only
        // after HandleSyncResult has finished.
        IndicatorRunning = true;

        Operation.UserActionAsync(async () =>
        {
            var syncResult = await _continuationHelper.ContinueOnErrorStructAsync(_privacyPolicyService.Accept);
            await HandleSyncResult(syncResult);

            IndicatorRunning = false;
        });
    });

    public ICommand ViewCommand => _viewCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserActionAsync(async () =>
        {
            if (!await _privacyPolicyService.View())
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:Message_PrivacyPolicyPage_Information"), 
                    TranslationService.GetText("group:Mobile_Main;key:Message_PrivacyPolicyPage_PrivacyPolicyCouldNotBeRetrieved"), 
                    TranslationService.GetText("group:Mobile_Main;key:Message_PrivacyPolicyPage_OK"));
            }
        });
    });

    public override void OnAppearing()
    {
        _loggerManager.Start();
        Operation.Exec(() =>
        {
            base.OnAppearing();

            // Pulls the content upward by the screen size divided by 1.4. For example, a
            // ScreenSize of 700 gives a top margin of -500 and zero on the other sides.
            TopMargin = new Thickness(0, ScreenSize / (-1.4), 0, 0);
        });
        _loggerManager.End("2910127");
    }

    private async Task HandleSyncResult(OperationResultStruct<bool> syncResult)
    {
        _loggerManager.Start();
        
        if (syncResult.Success)
        {
            // StartDownload is sent before StartSynchronization, and both are sent before
            // navigating back from the page.
            MessagingHelper.SendMessage(this, MessagesTypes.StartDownload);
            MessagingHelper.SendMessage(this, MessagesTypes.StartSynchronization);

            await NavigationService.NavigateBackAsync(true);
        }
        else
        {
            switch (syncResult.ErrorCode)
            {
                // Both network-related codes fall through to the same no-network message.
                case ErrorCode.NetworkNotEnabled:
                case ErrorCode.InternetConnectionProblem:
                    InfoLabel = TranslationService.GetText("group:Mobile_Main;key:Message_NoNetwork");
                    break;
                
                case ErrorCode.InvalidVersion:
                    // A version mismatch leaves InfoLabel unchanged and hands control to the app
                    // service's compatibility reset.
                    await _appService.ResetAppCompatibilityVersionChanged();
                    break;
                
                // Any other error code shows the general privacy policy error text.
                default:
                    InfoLabel = TranslationService.GetText("group:Mobile_Main;key:PrivacyPolicyPage_Error");
                    break;
            }
        }
        _loggerManager.End("9116257");
    }
}
