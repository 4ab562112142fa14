/*
 * Ignores the bound value and returns the translated text for the translation key passed as the
 * converter parameter; a non-string parameter gives null.
 */
using System;
using System.Globalization;
using CommonServiceLocator;
using Microsoft.Maui.Controls;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Forms.Converters
{
    public class TextConverter : IValueConverter
	{
		/// <summary>
		/// The translation service is resolved from the service locator on every conversion.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
			parameter is string translationKey ? ServiceLocator.Current.GetInstance<ITranslationService>().GetText(translationKey) : null;

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
