using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Converter for object of type <see cref="bool"/> that returns a bottom border thickness.
/// </summary>
public class BottomLinedConverter : IValueConverter
{
    /// <summary>
    /// Converts a <see cref="bool"/> to a <see cref="Thickness"/>.
    /// </summary>
    /// <param name="value">The <see cref="bool"/> to convert.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Paramater not in use.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <returns>Thickness.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Only true draws a line; null and values that are not bool give a zero thickness.
        if (value is bool color && color == true)
        {
            // Thickness order is left, top, right, bottom, so this draws a one unit bottom border
            // only.
            return new Thickness(0, 0, 0, 1);
        }
        else
        {
            return new Thickness(0, 0, 0, 0);
        }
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
