/*
 * Sends the logs when the page loads. On load, SendLogs runs through Operation.ExecAsync and calls
 * the diagnostic sync service through the continuation helper. The result's Success flag picks the
 * success or failure popup. In both cases the page goes back once the popup has been closed.
 */
using System.Threading.Tasks;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.SendingLogs
{
    /// <summary>
    /// Sends the logs as soon as the page loads, shows whether that worked and goes back.
    /// </summary>
    public class SendingLogsPageViewModel : PageViewModel
    {
        private readonly IDiagnosticSyncService _diagnosticSyncService;
        private readonly IContinuationHelper _continuationHelper;

        public SendingLogsPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper,
            IMessagingHelper messagingHelper, ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation,
            IDiagnosticSyncService diagnosticSyncService, IContinuationHelper continuationHelper)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _diagnosticSyncService = diagnosticSyncService;
            _continuationHelper = continuationHelper;
        }

        public override async Task OnLoading()
        {
            _loggerManager.Start();
            // The base loading finishes before the send starts.
            await base.OnLoading();
            await Operation.ExecAsync(SendLogs);
            _loggerManager.End();
        }

        private async Task SendLogs()
        {
            _loggerManager.Start();

            // The busy flag covers only the send. It is cleared before the popup, so the indicator
            // is gone while the message is shown.
            IsLoadingData = true;
            var result = await _continuationHelper.ContinueOnErrorAsync(_diagnosticSyncService.SendLogs);
            IsLoadingData = false;

            if (result.Success)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Messages;key:Message_SendingLogs_Success"), TranslationService.GetText("group:Mobile_Messages;key:Message_SendingLogs_LogsHasBeenSynchronizedSuccessfully"), TranslationService.GetText("group:Mobile_Messages;key:Message_SendingLogs_OK"));
            }
            else
            {
                _loggerManager.Info("Sending logs failed.");
                // The failure popup always shows the no-network text, whatever caused the failure.
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Messages;key:Message_SendingLogs_Failed"), TranslationService.GetText("group:Mobile_Main;key:Message_NoNetwork"), TranslationService.GetText("group:Mobile_Messages;key:Message_SendingLogs_OK"));
            }

            // Reached on both outcomes, only after the popup has been awaited, so the page closes
            // itself once the user closes the message.
            await NavigationService.NavigateBackAsync();

            _loggerManager.End();
        }
    }
}
