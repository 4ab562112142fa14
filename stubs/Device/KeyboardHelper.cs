// Stand-in for the Android helper ZalreTia.Platforms.Android.Helpers.KeyboardHelper, written for this build.
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.Platforms.Android.Helpers
{
    /// <summary>
    /// There is no soft keyboard here, and no view takes the focus, so there is nothing to hide.
    /// </summary>
    public class KeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
        }
    }
}
