using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Converter for object sources of type <see cref="bool"/>.
/// </summary>
public class GreyedOutColorConverter : IValueConverter
{
    /// <summary>
    /// Converts a value of type <see cref="object"/> to a <see cref="Color"/> type.
    /// </summary>
    /// <param name="isEnabled">The value to convert.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Paramater not in use.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <returns>Returns <see cref="Color"/> based off the value provided.</returns>
    public object Convert(object isEnabled, Type targetType, object parameter, CultureInfo culture)
    {
        _ = Application.Current.Resources.TryGetValue("primary", out object color);
        _ = Application.Current.Resources.TryGetValue("disabled", out object colorIfDisabled);

        // A null or non-bool value throws on the cast, so the binding source must always give a
        // bool.
        return (bool)isEnabled ? color ?? MauiConsts.Colors.Black : colorIfDisabled ?? MauiConsts.Colors.LightGray;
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
