/*
 * Highlights the weather option that matches the converter parameter. It returns the primary color
 * when the bound Weather equals the parameter and the disabled color otherwise, with built-in
 * fallbacks.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Forms.Converters
{
    public class WeatherConverter : IValueConverter
    {
        public object Convert(object weather, Type targetType, object parameter, CultureInfo culture)
        {
            Application.Current.Resources.TryGetValue("primary", out var primary);
            Application.Current.Resources.TryGetValue("disabled", out var disabled);

            // Both values are unboxed as Weather, so the parameter must be a Weather value, not
            // its name as a string; a string or null throws.
            if ((Weather) weather == (Weather) parameter)
            {
                return primary ?? MauiConsts.Colors.DarkRed;
            }
            return disabled ?? MauiConsts.Colors.LightGray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string) value;
        }
    }
}
