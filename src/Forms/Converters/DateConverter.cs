using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Converter for type string.
/// </summary>
public class DateConverter : IValueConverter
{
    /// <summary>
    /// Converts a value to a short date <see cref="string"/> if it can be parsed as a <see cref="DateTime"/>.
    /// </summary>
    /// <param name="value">The object to convert.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Paramater not in use.</param>
    /// <param name="culture">Culture used to format the date.</param>
    /// <returns>Returns the short date as a <see cref="string"/>, or an empty <see cref="string"/>.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Parsing uses the current culture, so the same stored string can parse differently, or
        // fail, on devices with different locales.
        if (DateTime.TryParse(value?.ToString(), out DateTime tempDateTime))
        {
            // The pattern comes from the current culture, but the binding culture formats the
            // date, so the two can differ.
            return tempDateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, culture);
        }

        // Unparsable or null input shows as an empty text instead of a date.
        return string.Empty;
    }

    /// <summary>
    /// Not relevant.
    /// </summary>
    /// <param name="value">Paramater not in use.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Paramater not in use.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <exception cref="NotImplementedException"></exception>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
