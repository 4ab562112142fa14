using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Converter for variable sources of type <see cref="bool"/>.
/// </summary>
public class CustomColorToGreyConverter : IValueConverter
{
    /// <summary>
    /// Converts a <see cref="bool"/> value to a color resource. <see cref="bool"/> used to determine what color resource to use based off prefrence.
    /// </summary>
    /// <param name="value">The <see cref="bool"/> value to convert.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Parameter of type <see cref="string"/> holds the custom color to reference if <c><paramref name="value"/></c> is <see langword="true" />. If no parameter is provided, the disabled color is applied.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <returns>The custom color when <c><paramref name="value"/></c> is <see langword="true" /> and the gray color otherwise. Ex: container set to false changes check box to disabled and greyed out.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Without a parameter both branches look up resources, giving "disabled" for true and
        // "gray" for false.
        _ = Application.Current.Resources.TryGetValue(parameter?.ToString() ?? "disabled", out object customColor);
        Application.Current.Resources.TryGetValue("gray", out object gray);

        // Null or a value that is not a bool takes the gray branch.
        return value is bool isTrue && isTrue
                   ? customColor
                   : gray;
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
