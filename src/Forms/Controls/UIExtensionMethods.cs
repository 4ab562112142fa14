/*
 * Walks Parent links upward and returns the first ancestor of type T, or null if there is none;
 * the starting element itself is never tested.
 */
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Controls
{
    public static class UIExtensionMethods
    {
        public static T FindInVisualTreeUp<T>(this Microsoft.Maui.Controls.Element obj)
            where T : Microsoft.Maui.Controls.Element
        {
            do
            {
                obj = obj.Parent;
            } while (obj != null && !(obj is T));

            return obj as T;
        }
    }
}
