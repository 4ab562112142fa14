/*
 * Turns a bool into a FlexLayout basis by parsing a percentage string with the framework's
 * FlexBasisTypeConverter: false gives the 95% basis and true the 88% basis.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Converters;

namespace ZalreTia.Forms.Converters
{
    public class IsFullHdConverter : IValueConverter
    {
        /// <summary>
        /// One parser instance belongs to each converter object and is reused on every call.
        /// </summary>
        private readonly FlexBasisTypeConverter _converter = new FlexBasisTypeConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool val)
            {
                return !val ? _converter.ConvertFromInvariantString("95%") : _converter.ConvertFromInvariantString("88%");
            }

            // Any non-bool value, including null, throws instead of returning a default basis.
            throw new ArgumentException("value is not bool");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
