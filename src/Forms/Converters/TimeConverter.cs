/*
 * Formats decimal hours as hour-and-minute text and parses such text back into hours, using the
 * translated hour symbol from the translation service. Both directions accept either a single
 * value or an IList. A list's elements are converted one by one and written back into the same
 * list, which is then returned.
 */
using System;
using System.Collections;
using System.Globalization;
using CommonServiceLocator;
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Forms.Converters
{
    public class TimeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is IList list)
			{
				for(int i = 0; i < list.Count; i++)
					list[i] = ConvertSingleObject(list[i], culture);

				return list;
			}
			else
				return ConvertSingleObject(value, culture);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is IList list)
			{
				for (int i = 0; i < list.Count; i++)
					list[i] = ConvertBackSingleObject(list[i], culture);

				return list;
			}
			else
				return ConvertBackSingleObject(value, culture);
		}

		/// <summary>
		/// Splits decimal hours into whole hours and a fraction. The fraction goes through
		/// ToTimeSpan, and only its Minutes field is printed, as two digits followed by a ' mark.
		/// Text using a dot is first rewritten to the culture's decimal separator so that it parses
		/// in comma cultures.
		/// </summary>
		private object ConvertSingleObject(object value, CultureInfo culture)
		{

			if ((value is string))
				value = (value as string).Replace(".", culture.NumberFormat.NumberDecimalSeparator);

			if (value != null)
			{
				var stringHour = ServiceLocator.Current.GetInstance<ITranslationService>().GetText("group:Mobile_TimeRecording;key:HourSymbol_h");

				// Only the decimal point is allowed, so a sign, a group separator or a TimeSpan's
				// colon text fails here and falls through.
				if (decimal.TryParse(value.ToString(), NumberStyles.AllowDecimalPoint, culture, out decimal valueHours))
				{
					var hours = (int)valueHours;
					var minuteDecimal = valueHours - hours;
					var minutes = minuteDecimal.ToTimeSpan();
					var resuntString = $"{hours.WithZeroLeading()}{stringHour} {minutes.Minutes:00}\'";

					return resuntString;
				}
				else if (value is TimeSpan ts)
				{
					// A TimeSpan is printed from its Hours and Minutes fields without the trailing
					// ' mark. Days are dropped, so 1.02:30 shows 2 hours.
					var resuntString = $"{ts.Hours.WithZeroLeading()}{stringHour} {ts.Minutes:00}";
					return resuntString;
				}
			}

			// Null, and anything that is neither a parsable number nor a TimeSpan, gives an empty
			// string.
			return string.Empty;
		}

		private object ConvertBackSingleObject(object value, CultureInfo culture)
		{
			// A null value throws here.
			var parametrToConvert = value.ToString();
			if (parametrToConvert.Length > 0)
			{
				var stringHour = ServiceLocator.Current.GetInstance<ITranslationService>().GetText("group:Mobile_TimeRecording;key:HourSymbol_h");

				// The last character, the minute mark, is dropped and the rest is split on the
				// hour symbol. With a symbol of h, "02h 30'" becomes "02h 30", which splits into
				// "02" and " 30", giving 2 + 30/60 = 2.5.
				var arr = parametrToConvert.Substring(0, parametrToConvert.Length - 1).Split(new string[] { stringHour }, StringSplitOptions.None);

				if (arr.Length > 1)
				{
					// Parse is used rather than TryParse, so non-numeric parts throw. double.Parse
					// here uses the current culture, not the culture argument.
					var hours = (double)int.Parse(arr[0].Trim());
					var minuts = ((double)double.Parse(arr[1].Trim())) / 60;

					return hours + minuts;
				}
			}

			// Empty text, or text without the hour symbol, gives null.
			return null;
		}
	}
}
