using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Inverted <see cref="BooleanToOpacityConverter"/>.
/// </summary>
public class BooleanNegationToOpacityConverter : IValueConverter
{
    /// <summary>
    /// Converts a <see langword="false" /> <see cref="bool"/> to the <see cref="double"/> given by the <paramref name="parameter"/>, parsed with the invariant culture.
    /// </summary>
    /// <param name="value">The <see cref="bool"/> to evaluate.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Parameter of type string that holds the opacity as a double in invariant culture format.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <returns>The inverted value of <see cref="BooleanToOpacityConverter"/>.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Any input that is not a bool, or a missing parameter, falls through to full opacity.
        if (parameter != null && value != null && value is bool boolValue)
        {
            // AllowDecimalPoint without AllowLeadingSign rejects negative values, and the
            // invariant culture means "0.5" parses the same on every device locale.
            if (double.TryParse(parameter.ToString(), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double opacity))
            {
                // Only false uses the parameter, for example false with "0.4" gives 0.4, and true
                // gives 1.
                if (!boolValue)
                {
                    return opacity;
                }
            }
        }

        // The fallback is a boxed int and not a double, so the Opacity binding has to convert it.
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
