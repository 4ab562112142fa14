/*
 * Colors a tab by a disabled flag. True gives lightGrey; anything else gives the resource named by
 * the parameter, or gray when there is no parameter.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters
{
    public class TabDisabledColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Application.Current.Resources.TryGetValue(parameter?.ToString() ?? "gray", out var enabledColor);
            Application.Current.Resources.TryGetValue("lightGrey", out var disabledColor);

            // There are no built-in fallbacks, so a missing resource key returns null.
            if (value is bool isEmpty && isEmpty)
            {
                return disabledColor;
            }

            return enabledColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string)value;
        }
    }
}
