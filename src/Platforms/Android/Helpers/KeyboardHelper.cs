/*
 * Hides the soft keyboard for the focused view in the current activity, then clears focus from the
 * window's decor view. Nothing happens if the input method service is unavailable.
 */
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.Platforms.Android.Helpers
{
    public class KeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
            var inputMethodManager = Microsoft.Maui.ApplicationModel.Platform.AppContext.GetSystemService(global::Android.Content.Context.InputMethodService) as global::Android.Views.InputMethods.InputMethodManager;
            if (inputMethodManager != null)
            {
                var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
                // With no focused view the token is null; focus is still cleared afterwards.
                var token = activity.CurrentFocus?.WindowToken;

                inputMethodManager.HideSoftInputFromWindow(token, global::Android.Views.InputMethods.HideSoftInputFlags.None);
                activity.Window.DecorView.ClearFocus();
            }
        }
    }
}
