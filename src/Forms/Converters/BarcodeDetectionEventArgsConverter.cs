using System.Globalization;
using Microsoft.Maui.Controls;
using ZXing.Net.Maui;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Converter for variable pattern of type <see cref="BarcodeDetectionEventArgs"/>. The first result's <see cref="BarcodeResult.Value" /> property value gets transformed into a string.
/// </summary>
public class BarcodeDetectionEventArgsConverter : IValueConverter
{
    /// <summary>
    /// Converts a value of type <see cref="BarcodeDetectionEventArgs"/> into a string. Conversion will return <see langword="null" /> unmless value's type is <see cref="BarcodeDetectionEventArgs"/> and it holds at least one element in collection <see cref="BarcodeDetectionEventArgs.Results"/>.
    /// </summary>
    /// <param name="value">The <see cref="BarcodeDetectionEventArgs"/> to convert.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Paramater not in use.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <returns>The value of the first barcode detection result converted to a string.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The null conditional check also covers a null Results array, so no-result and
        // null-result events both map to null.
        if (value is BarcodeDetectionEventArgs args && args.Results?.Length > 0)
        {
            // Only the first detected barcode is used; any others in the same event are dropped.
            return args.Results[0].Value;
        }

        return null;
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
