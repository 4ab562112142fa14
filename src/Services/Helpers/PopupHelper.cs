/*
 * Shows alerts and action sheets on the current application's main page and turns the user's
 * choice into either a returned value or a call to the matching callback. ShowMessageAsync and the
 * list-based action sheet dispatch through the thread manager onto the main thread; the confirm
 * methods and the callback-based action sheets call the page directly. Several methods return
 * without showing anything when the message is null or empty. The two version messages build their
 * texts from translation keys and then go through ShowMessageAsync.
 */
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Helpers
{
    public class PopupHelper : IPopupHelper
    {
        private readonly IThreadManager _threadManager;
        private readonly ITranslationService _translationService;

        public PopupHelper(
            IThreadManager threadManager,
            ITranslationService translationService)
        {
            _threadManager = threadManager;
            _translationService = translationService;
        }


        public async Task ShowMessageAsync(string title, string message, string buttonText = "OK")
        {
            // An empty message shows nothing and the returned task completes at once, so callers
            // cannot rely on the alert having been seen.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            await _threadManager.BeginInvokeOnMainThreadAsync(() =>
            {
                return Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(title, message, buttonText);
            });
        }

        [Obsolete("Please use Task<bool> ShowConfirmAsync")]
        public async Task ShowConfirmAsync(string title, string message, string okText, string cancelText, Func<Task> onOkCallback = null, Func<Task> onCancelCallback = null)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            // Waits until the user taps a button; true means okText was tapped, and only the
            // callback for that branch is awaited, so a missing callback simply ends the call.
            var result = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(title, message, okText, cancelText);
            if (result)
            {
                if (onOkCallback != null)
                    await onOkCallback();
            }
            else
            {
                if (onCancelCallback != null)
                    await onCancelCallback();
            }
        }

        public async Task<bool> ShowConfirmAsync(string title, string message, string okText, string cancelText)
        {
            // Unlike the obsolete overload there is no empty-message guard, and the caller gets
            // the bool instead of callbacks.
            return await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(title, message, okText, cancelText);
        }

        public async Task ShowActionSheetAsync(string message, string okText, string cancelText, string optionText, Func<Task> onOkCallback = null, Func<Task> onCancelCallback = null, Func<Task> onOptionCallback = null)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            // DisplayActionSheet takes title, cancel, destruction and buttons in that order, so
            // okText fills the cancel slot, cancelText the destruction slot, and optionText is the
            // only extra button.
            var result = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayActionSheet(message, okText, cancelText, optionText);
            // The returned text is compared in order, so if two labels are equal the earlier
            // branch wins: with okText and optionText both "Close", the ok callback runs. A result
            // that matches no label runs nothing.
            if (result == okText)
            {
                if (onOkCallback != null)
                    await onOkCallback();
            }
            else if (result == cancelText)
            {
                if (onCancelCallback != null)
                    await onCancelCallback();
            }
            else if (result == optionText)
            {
                if (onOptionCallback != null)
                    await onOptionCallback();
            }
        }

        public async Task ShowActionSheetAsync(string message, string okText, string cancelText, string optionText, string option2Text, Func<Task> onOkCallback = null, Func<Task> onCancelCallback = null, Func<Task> onOptionCallback = null, Func<Task> onOption2Callback = null)
        {
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            // Same slot mapping as the three-label overload, with optionText and option2Text as
            // the two extra buttons.
            var result = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayActionSheet(message, okText, cancelText, optionText, option2Text);
            if (result == okText)
            {
                if (onOkCallback != null)
                    await onOkCallback();
            }
            else if (result == cancelText)
            {
                if (onCancelCallback != null)
                    await onCancelCallback();
            }
            else if (result == optionText)
            {
                if (onOptionCallback != null)
                    await onOptionCallback();
            }
            else if (result == option2Text)
            {
                if (onOption2Callback != null)
                    await onOption2Callback();
            }


        }

        /// <summary>
        /// Marshalled to the main thread like ShowMessageAsync; the caller matches the returned
        /// text against its options.
        /// </summary>
        public async Task<string> ShowActionSheetAsync(string title, string cancelText, List<string> options)
        {
            return await _threadManager.BeginInvokeOnMainThreadAsync(() =>
            {
                // options must be non-null because ToArray is called on it; the null destruction
                // argument leaves no destructive button.
                return Microsoft.Maui.Controls.Application.Current.MainPage.DisplayActionSheet(title, cancelText, null, options.ToArray());
            });
        }

        public async Task ShowInvalidVersionMessageAsync()
        {
            // Goes through ShowMessageAsync, so an empty translated message makes this show
            // nothing.
            await ShowMessageAsync(
                 _translationService.GetText("group:Mobile_Messages;key:Message_Information"),
                 _translationService.GetText("group:Mobile_Messages;key:Message_InvalidApp_ThisApplicationIsInvalidPleaseInstalNewVersion"),
                _translationService.GetText("group:Mobile_Messages;key:Message_OK"));
        }

        public async Task ShowNewVersionDetectedMessageAsync()
        {
            await ShowMessageAsync(
                _translationService.GetText("group:Mobile_Messages;key:Message_Information"),
                _translationService.GetText("group:Mobile_Messages;key:Message_InvalidApp_NewVersionDetectedDataClearedAppClosed"),
                _translationService.GetText("group:Mobile_Messages;key:Message_OK"));
        }
    }
}
