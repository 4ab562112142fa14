using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Converter for object sources of type <see cref="bool"/>.
/// </summary>
public class DarkGreenColorConverter : IValueConverter
{
    /// <summary>
    /// Converts a <see cref="bool"/> to a <see cref="Color"/> type.
    /// </summary>
    /// <param name="value">The <see cref="bool"/> to convert.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Name of the fallback color resource; the disabled color when not provided.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <returns>Returns <see cref="Color"/> based off the value provided.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // If a resource is missing, a constant colour is used in its place, so this never returns
        // null.
        _ = Application.Current.Resources.TryGetValue("darkGreen", out object color);
        _ = Application.Current.Resources.TryGetValue(parameter?.ToString() ?? "disabled", out object fallback);

        // False, null or a value that is not bool all give the fallback colour.
        if (value is bool boolValue && boolValue)
        {
            return color ?? MauiConsts.Colors.DarkGreen;
        }
        else
        {
            return fallback ?? MauiConsts.Colors.LightGray;
        }
    }

    /// <summary>
    /// Not relevant.
    /// </summary>
    /// <param name="value">Paramater not in use.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Paramater not in use.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <returns>The value as <see cref="string"/>.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (string)value;
    }
}
