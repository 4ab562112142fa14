using System.Globalization;
using Microsoft.Maui.Controls;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Data;

namespace ZalreTia.Forms.Converters;

/// <summary>
/// Converter for percentage via <see cref="int"/>.
/// </summary>
public class CompletionConverter : IValueConverter
{
    /// <summary>
    /// The step is read once when the converter is built, so later changes to the jobsite interval
    /// do not apply to an existing instance.
    /// </summary>
    private readonly int _step = CommonServiceLocator.ServiceLocator.Current.GetInstance<IAppDataContainer>().Jobsite.StatusProgressInterval;

    /// <summary>
    /// Converts.
    /// </summary>
    /// <param name="value">Not relevant.</param>
    /// <param name="targetType">Not relevant.</param>
    /// <param name="parameter">Not relevant.</param>
    /// <param name="culture">Not relevant.</param>
    /// <returns>Not relevant.</returns>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Integer division truncates, so with a step of 10 a value of 47 becomes 4, and a step of
        // 0 throws DivideByZeroException.
        return System.Convert.ToInt32(value) / _step;
    }

    /// <summary>
    /// Converts back.
    /// </summary>
    /// <param name="value">Not relevant.</param>
    /// <param name="targetType">Not relevant.</param>
    /// <param name="parameter">Not relevant.</param>
    /// <param name="culture">Not relevant.</param>
    /// <returns>Not relevant.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The round trip loses the remainder: 47 converts to 4 and back to 40.
        return System.Convert.ToInt32(value) * _step;
    }
}
