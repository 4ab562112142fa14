/*
 * Highlights empty mandatory fields. True gives light yellow; anything else gives the resource
 * named by the parameter, or lighterGray when there is no parameter.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters
{
    public class MandatoryColorToCustomConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Application.Current.Resources.TryGetValue(parameter?.ToString() ?? "lighterGray", out var defaultColor);

            if (value is bool isEmpty && isEmpty)
            {
                return MauiConsts.Colors.LightYellow;
            }

            // There is no built-in fallback here, so a missing resource key returns null.
            return defaultColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string)value;
        }
    }
}
