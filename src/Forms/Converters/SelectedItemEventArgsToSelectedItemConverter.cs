/*
 * Unwraps the tapped item from a Telerik list view ItemTapEventArgs. Any other value, or null,
 * gives null through the as cast.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Telerik.Maui.Controls.Compatibility.DataControls.ListView;

namespace ZalreTia.Forms.Converters
{
    public class SelectedItemEventArgsToSelectedItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTapEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Works in one direction only; a binding that writes back throws.
            throw new NotSupportedException();
        }
    }
}
