using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Converter of type <see cref="bool"/> for variable source. Applies the opacity given by the parameter when the value is <see langword="true"/>.
/// </summary>
public class BooleanToOpacityConverter : IValueConverter
{
    /// <summary>
    /// Converts a <see cref="bool"/> to a <see cref="double"/>.
    /// </summary>
    /// <param name="value">The <see cref="bool"/> to convert.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Parameter must not be default and convertible from <see cref="string"/> to <see cref="double"/> otherwise an assumption of <see cref="double"/> value of 1 is made and that number gets returned for the conversion.</param>
    /// <param name="culture">Parameter not in use.</param>
    /// <returns>The opacity from the parameter for <see langword="true"/>, otherwise 1.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // A parameter that is missing or does not parse gives 1 even when the value is true.
        if (parameter != null && value != null && value is bool boolValue)
        {
            // Signs and thousands separators are not accepted, so "-0.5" or "1,000" fall back to
            // 1.
            if (double.TryParse(parameter.ToString(), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double opacity))
            {
                // True with "0.3" gives 0.3, while false gives 1, which is the opposite of
                // BooleanNegationToOpacityConverter.
                if (boolValue)
                {
                    return opacity;
                }
            }
        }

        return 1;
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
