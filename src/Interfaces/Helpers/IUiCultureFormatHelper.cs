/*
 * Declares string-to-string conversions between culture-formatted and culture-invariant numbers
 * and short dates. Formatting defaults to "N0", which groups digits and shows no decimals.
 */
namespace ZalreTia.Interfaces.Helpers;

public interface IUiCultureFormatHelper
{
    string GetCultureInvariantValueToDoubleParse(string stringValue);
    string GetStringValueWithoutCultureFormat(string stringValue);
    string GetStringValueWithCultureFormat(string stringValue, string format = "N0");

    string GetShortDateWithCultureFormat(string stringValue);
}
