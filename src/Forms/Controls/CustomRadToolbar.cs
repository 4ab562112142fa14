/*
 * Telerik toolbar that re-checks its overflow menu button whenever the overflow-button visibility
 * property changes. When no overflow item is visible it collapses the button; otherwise it puts
 * the button back to default visibility.
 */
using System.Runtime.CompilerServices;
using Telerik.Maui.Controls;

namespace ZalreTia.Forms.Controls
{
    public class CustomRadToolbar : RadToolbar
    {
        public CustomRadToolbar()
        {
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // collapse the overflow menu button when none of the overflow items is visible
            if (propertyName == IsOverflowMenuButtonVisibleProperty.PropertyName)
            {
                // All returns true for an empty OverflowItems list, so a toolbar with no overflow
                // items at all also gets a collapsed overflow button.
                OverflowMenuButtonVisibility = OverflowItems.All(x => !x.IsVisible)
                    ? ToolbarButtonVisibilityMode.Collapsed
                    : ToolbarButtonVisibilityMode.Default;
            }
        }
    }
}
