/*
 * Formats a value as percentage text. The value goes through CompletionConverter's ConvertBack,
 * and a space and percent sign are appended; a null value gives null.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters
{
    public class PercentageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // A new CompletionConverter is created on each call, and its reverse direction
                // supplies the number that is shown.
                var converter = new CompletionConverter();
                var result = converter.ConvertBack(value, targetType, parameter, culture);
                return $"{result} %";
            }

            return null;  
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string)value;
        }
    }
}
