/*
 * Describes a scroll request: the target item, an optional group item and where the item should
 * land. The two-argument constructor leaves GroupItem null for an ungrouped list.
 */
namespace ZalreTia.ViewModel.Common
{
    public class ScrollToItem
    {
        public ScrollToItem(object item, Microsoft.Maui.Controls.ScrollToPosition position)
        {
            Item = item;
            Position = position;
            GroupItem = null;
        }

        public ScrollToItem(object item, object groupItem, Microsoft.Maui.Controls.ScrollToPosition position)
        {
            Item = item;
            Position = position;
            GroupItem = groupItem;
        }

        public object Item { get; set; }
        public object GroupItem { get; set; }
        public Microsoft.Maui.Controls.ScrollToPosition Position { get; set; }
    }
}
