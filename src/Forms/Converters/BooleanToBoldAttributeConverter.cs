using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Converter for variable sources of type <see cref="bool"/>.
/// </summary>
public class BooleanToBoldAttributeConverter : IValueConverter
{
    /// <summary>
    /// Converts a value of type <see cref="bool"/> to form <see cref="FontAttributes"/> member.
    /// </summary>
    /// <param name="value">The <see cref="bool"/> to convert.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Paramater not in use.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <returns>Returns <see cref="FontAttributes.Bold"/> for <see langword="true" /> or <see cref="FontAttributes.None"/> for <see langword="false" />.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Null and values that are not bool both give None, the same as false.
        if (value != null && value is bool boolValue && boolValue == true)
        {
            return FontAttributes.Bold;
        }

        return FontAttributes.None;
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
