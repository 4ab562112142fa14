/*
 * Chooses a text color from a bool. True gives the lightGrey resource. False gives the resource
 * named by the converter parameter, or black when no parameter is given. Each result has a
 * built-in fallback.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters
{
    public class IsDeletedColorConverter : IValueConverter
    {
        public object Convert(object isEnabled, Type targetType, object parameter, CultureInfo culture)
        {
            Application.Current.Resources.TryGetValue("lightGrey", out var lightGrey);
            Application.Current.Resources.TryGetValue(parameter?.ToString() ?? "black", out var defaultValue);

            // The value is cast directly, so a null or non-bool binding value throws here instead
            // of falling back.
            if ((bool) isEnabled)
            {
                return lightGrey ?? MauiConsts.Colors.Silver;
            }
            return defaultValue ?? MauiConsts.Colors.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string) value;
        }
    }
}
