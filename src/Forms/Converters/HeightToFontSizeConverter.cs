using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Converter for type <see cref="double"/>.
/// </summary>
public class HeightToFontSizeConverter : IValueConverter
{
    /// <summary>
    /// Converts the double from the <paramref name="value"></paramref> to a percentage of it, using the <paramref name="parameter"></paramref> converted to a <see cref="double"/> value.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="targetType">Paramater not in use.</param>
    /// <param name="parameter">Parameter of type string is convertible to double type. The parameter accepts a string value containing colon delimeter to separate sizes per device idiom. For example with "1.1:0.7" a tablet will use 0.7, all other devices will use the value before the colon delimeter.</param>
    /// <param name="culture">Paramater not in use.</param>
    /// <returns>Convertion of double to the percentage.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (parameter != null && value != null)
        {
            // A value that is not a boxed double throws here; a boxed int, for example, fails the
            // unboxing.
            var convertedDou = (double)value;

            // Use a smaller font size scale on tablets.
            bool isTablet = DeviceInfo.Idiom == DeviceIdiom.Tablet;

            // With "1.1:0.7" a tablet uses "0.7" and other devices use "1.1"; text after a second
            // colon is ignored.
            if (parameter is string doubleString && !string.IsNullOrEmpty(doubleString) && doubleString.Contains(':'))
            {
                string[] stringDouble = doubleString.Split(':');
                // A parameter ending in a colon leaves an empty string on tablets, so parsing
                // fails and the raw value is returned.
                parameter = isTablet ? stringDouble[1] : stringDouble[0];
            }

            // Try to parse the parameter.
            if (double.TryParse(parameter.ToString(), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double fontSize))
            {
                // Tablets get a little less font.
                if (isTablet)
                {
                    // The tablet reduction stacks with the tablet ratio: height 50 with "1.1:0.7"
                    // gives 0.7 * 40 / 100 = 0.28.
                    convertedDou *= 0.8;
                }

                // Check to make sure resultant FontSize > 0
                if (fontSize >= 0 && convertedDou >= 0)
                {
                    // Calculate the font size as a percentage of the value.
                    return (fontSize * convertedDou) / 100.0;
                }
            }

            // When parsing fails the unchanged height is returned as the font size.
            return value;
        }

        return value;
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
