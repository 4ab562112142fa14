/*
 * Colors a log entry by its level. The bound value's text is compared with the descriptions of
 * Error, Fatal and Warn, giving red, dark red and gold, and any other text gives black.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;

namespace ZalreTia.Forms.Converters
{
	public class LogLevelColorConverter : IValueConverter
	{
		public object Convert(object logLevel, Type targetType, object parameter, CultureInfo culture)
		{
			// The comparison is on text, so the bound value must render as the level's
			// description. The string == comparison is exact and case-sensitive, and a null value
			// throws here.
			var currentLogLevel = logLevel.ToString();

			if (currentLogLevel == LogLevel.Error.GetDescription())
			{
				return MauiConsts.Colors.Red;
			}

			if (currentLogLevel == LogLevel.Fatal.GetDescription())
			{
				return MauiConsts.Colors.DarkRed;
			}

			if (currentLogLevel == LogLevel.Warn.GetDescription())
			{
				return MauiConsts.Colors.Gold;
			}

			return MauiConsts.Colors.Black;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return MauiConsts.Colors.Black;
		}
	}
}
