/*
 * Maps a bool to italic font attributes when true and to none when false. The value is cast
 * directly, so null or a non-bool value throws.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters
{
    public class ItalicFontConverter : IValueConverter
    {
        public object Convert(object isEnabled, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)isEnabled ? FontAttributes.Italic : FontAttributes.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string) value;
        }
    }
}
