/*
 * Shows a popup explaining why the app must reset, waits for the user to dismiss it, and then
 * posts a reset message on the main thread through the messaging helper. Every public method
 * brackets its work with logger Start and End calls. Reset builds its popup text from translations
 * chosen by the reset reason, while the two version methods use ready-made popups from the popup
 * helper. The NotifyBase instance created in the constructor is passed as the sender of every
 * message this service posts.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Services.Services
{
    public class AppService : IAppService
    {
        readonly IPopupHelper _popupHelper;
        readonly IMessagingHelper _messagingHelper;
        readonly ITranslationService _translationService;
        readonly ILoggerManager _loggerManager;
        readonly NotifyBase _notifyBase;

        public AppService(IPopupHelper popupHelper, IMessagingHelper messagingHelper,
                                    ITranslationService translationService, ILoggerManager loggerManager)
        {
            _popupHelper = popupHelper;
            _messagingHelper = messagingHelper;
            _translationService = translationService;
            _loggerManager = loggerManager;
            // A single NotifyBase is created here and reused as the sender for each reset message,
            // so subscribers see the same sender object every time.
            _notifyBase = new NotifyBase();
        }

        public async Task Reset(MobileAppFactoryResetReason factoryResetReason)
        {
            _loggerManager.Start();

            string messageTitle = _translationService.GetText("group:Mobile_Messages;key:Message_ResetApp_Information");
            string buttonsOK = _translationService.GetText("group:Mobile_Messages;key:Message_ResetApp_OK");
            string messageContent = string.Empty;
            // Any reason value without a case keeps messageContent as string.Empty, so the popup
            // would show only the title and the button.
            switch (factoryResetReason)
            {
                case MobileAppFactoryResetReason.LeaderChanged:
                    messageContent = _translationService.GetText("group:Mobile_Messages;key:Message_ResetApp_ThisDeviceHasBeenAssignedToAnotherLeaderApplicationWillBeClosedPleaseOpenAgain");
                    break;
                case MobileAppFactoryResetReason.UserChanged:
                    messageContent = _translationService.GetText("group:Mobile_Messages;key:Message_ResetApp_ThisDeviceHasBeenAssignedToAnotherUserApplicationWillBeClosedPleaseOpenAgain");
                    break;
                case MobileAppFactoryResetReason.UserIsNotRegistered:
                    messageContent = _translationService.GetText("group:Mobile_Main;key:Message_ResetApp_UserIsNotRegisteredDeviceHasToBeRestoredToFactorySettingsApplicationWillBeClosed");
                    break;
                // NotSet and Other share the generic factory-reset text.
                case MobileAppFactoryResetReason.NotSet:
                case MobileAppFactoryResetReason.Other:
                    messageContent = _translationService.GetText("group:Mobile_Messages;key:Message_ResetApp_ThisDeviceHasToBeRestoredToFactorySettingsApplicationWillBeClosedPleaseOpenAgain");
                    break;
            }

            // Awaiting the popup first means the reset message is sent only after the user has
            // dismissed it.
            await _popupHelper.ShowMessageAsync(messageTitle, messageContent, buttonsOK);
            // BeginInvokeOnMainThread only queues the send, so the End log call below can run
            // before subscribers receive the message.
            Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() =>
            {
                _messagingHelper.SendMessage(_notifyBase, MessagesTypes.AppReset);
            });

            _loggerManager.End();
        }

        public async Task ResetAppCompatibilityVersionChanged()
        {
            _loggerManager.Start();

            await _popupHelper.ShowInvalidVersionMessageAsync();
            Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() =>
            {
                _messagingHelper.SendMessage(_notifyBase, MessagesTypes.ResetAppCompatibilityVersionChanged);
            });

            _loggerManager.End();
        }


        public async Task ResetAppNewVersionDetected()
        {
            _loggerManager.Start();

            // Shows the new-version popup, then posts a reset message in the same way as the
            // compatibility reset above.
            await _popupHelper.ShowNewVersionDetectedMessageAsync();
            Microsoft.Maui.Controls.Device.BeginInvokeOnMainThread(() =>
            {
                _messagingHelper.SendMessage(_notifyBase, MessagesTypes.ResetAppCompatibilityVersionChanged);
            });

            _loggerManager.End();
        }
    }
}
