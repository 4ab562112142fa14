/*
 * Shows a double temperature as whole degrees followed by a space and a degree sign.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters
{
    public class TemperatureConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast truncates toward zero, so 21.7 shows as 21 ° and -3.9 as -3 °. A non-double
            // value throws on unboxing.
            return ((int)(double)value) + " °";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string;
        }
    }
}
