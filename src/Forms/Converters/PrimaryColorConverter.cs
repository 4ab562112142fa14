/*
 * Returns the primary resource color for true. For false or any non-bool value it returns the
 * resource named by the parameter, or disabled when there is no parameter. Dark red and light gray
 * cover missing keys.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters
{
    public class PrimaryColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Application.Current.Resources.TryGetValue("primary", out var primaryColor);
            Application.Current.Resources.TryGetValue(parameter?.ToString() ?? "disabled", out var defaultColor);

            // Only a boxed true selects primary; null, a string "True" or any other type falls to
            // the default color.
            if (value is bool isEmpty && isEmpty)
            {
                return primaryColor ?? MauiConsts.Colors.DarkRed;
            }

            return defaultColor ?? MauiConsts.Colors.LightGray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string)value;
        }
    }
}
