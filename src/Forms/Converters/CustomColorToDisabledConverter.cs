using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Converter for variable sources of type <see cref="bool"/>.
/// </summary>
public class CustomColorToDisabledConverter : IValueConverter
{
    /// <summary>
    /// Converts a <see cref="bool"/> value to a color resource. <see cref="bool"/> used to determine what color resource to use based off prefrence.
    /// </summary>
    /// <param name="value">The <see cref="bool"/> value to convert.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Parameter of type <see cref="string"/> holds the custom color to reference if <c><paramref name="value"/></c> is <see langword="true" />. If no parameter is provided, the primary color is applied.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <returns>The custom color when <c><paramref name="value"/></c> is <see langword="true" /> and the disabled color otherwise. Ex: container set to false changes check box to disabled and greyed out.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // With no parameter the "primary" resource is used; a missing resource yields null.
        _ = Application.Current.Resources.TryGetValue(parameter?.ToString() ?? "primary", out object primaryValue);
        Application.Current.Resources.TryGetValue("disabled", out object colorIfEnabledFalse);

        // Any value that is not a bool, null included, takes the disabled colour.
        return value is bool isTrue && isTrue
                   ? primaryValue
                   : colorIfEnabledFalse;
    }

    /// <summary>
    /// Converts to value type of the target property.
    /// </summary>
    /// <param name="value">The <see cref="string"/> value to convert.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Paramater not in use.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <returns>The value as <see cref="string"/>.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return (string)value;
    }
}
