/*
 * Converts number strings between the current UI culture's display format and a plain form that
 * double parsing accepts, and reformats date strings into the short date pattern. Separators
 * always come from CurrentUICulture.NumberFormat. For null or empty input the number methods
 * return an empty string or a formatted zero, and the date method returns an empty string. Input
 * that cannot be parsed is returned unchanged rather than raising an error.
 */
using ZalreTia.Interfaces.Helpers;
using System;
using System.Globalization;


namespace ZalreTia.FENSALIX.Helpers
{
    public class UiCultureFormatHelper: IUiCultureFormatHelper
    {
        /// <summary>
        /// Removes group separators first, then turns the decimal separator into '.'. Under a
        /// culture using '.' for groups and ',' for decimals, "1.234,5" becomes "1234,5" and then
        /// "1234.5".
        /// </summary>
        public string GetCultureInvariantValueToDoubleParse(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                return string.Empty;
            }
            return stringValue.Replace(
                CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator,
                ""
            ).Replace(
                CultureInfo.CurrentUICulture.NumberFormat.NumberDecimalSeparator,
                "."
            );
        }

        /// <summary>
        /// Only group separators are removed, so the decimal separator stays in its culture form,
        /// and the result is meant for culture-aware parsing.
        /// </summary>
        public string GetStringValueWithoutCultureFormat(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                return string.Empty;
            }
            return stringValue.Replace(
                CultureInfo.CurrentUICulture.NumberFormat.NumberGroupSeparator,
                ""
            );
        }

        /// <summary>
        /// Empty input yields zero in the requested format. Otherwise the group separators are
        /// stripped and the value is parsed with the thread's current culture. Under an English UI
        /// with "N0", "1,234.6" becomes 1234.6 and is shown as "1,235".
        /// </summary>
        public string GetStringValueWithCultureFormat(string stringValue, string format = "N0")
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                return 0.ToString(format, CultureInfo.CurrentUICulture);
            }
            if ((double.TryParse(GetStringValueWithoutCultureFormat(stringValue), out double numericValue)))
            {
                return numericValue.ToString(format, CultureInfo.CurrentUICulture);
            }

            // Text that still is not a number after stripping is passed back as given.
            return stringValue;
        }

        /// <summary>
        /// Parses with the current culture and formats with that culture's short date pattern.
        /// Unparsable text is returned unchanged.
        /// </summary>
        public string GetShortDateWithCultureFormat(string stringValue)
        {
            if (string.IsNullOrEmpty(stringValue))
            {
                return string.Empty;
            }

            if (!DateTime.TryParse(stringValue, out DateTime dateTimeValue))
            {
                return stringValue;
            }

            return dateTimeValue.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentUICulture);
        }
    }
}
