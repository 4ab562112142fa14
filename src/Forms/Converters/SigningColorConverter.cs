/*
 * Colors a signing control from a nullable bool. Null or false gives the primary resource, true
 * gives the lightGreen resource, and any other value gives transparent.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters
{
    public class SigningColorConverter : IValueConverter
    {
        public object Convert(object bindng, Type targetType, object parameter, CultureInfo culture)
        {
            Application.Current.Resources.TryGetValue("lightGreen", out var lightGreen);
            // No built-in fallback is applied to either lookup, so a missing resource key makes
            // the result null.
            Application.Current.Resources.TryGetValue("primary", out var primary);

            if (bindng == null)
            {
                return primary;
            }

            if (bindng is bool && (bool) bindng == false)
            {
                return primary;
            }

            if (bindng is bool && (bool) bindng == true)
            {
                return lightGreen;
            }

            // Reached only for a non-null value that is not a bool.
            return MauiConsts.Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string) value;
        }

    }
}
