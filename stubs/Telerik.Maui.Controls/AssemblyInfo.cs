// Stand-in for Telerik UI for MAUI, written for this build (not the published library).
// The Telerik XAML namespace maps to every CLR namespace whose types the app's XAML names;
// Telerik.Maui (imported by the app, nothing used) exists as the parent of Telerik.Maui.Controls.
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2022/xaml/maui", "Telerik.Maui.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2022/xaml/maui", "Telerik.Maui.Controls.SlideView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2022/xaml/maui", "Telerik.Maui.Controls.Swipe")]

namespace Telerik.Maui.Controls.Compatibility.DataControls.ListView
{
    /// <summary>Arguments of an item tap in a list view: the tapped data item.</summary>
    public class ItemTapEventArgs : EventArgs
    {
        public ItemTapEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }
}
