/*
 * Converts a stored number to and from its displayed unit. The MeasureUnit property, set in XAML
 * or bound, selects a unit-of-measurement entry from the const service. That entry's
 * TypeOfMeasurement tells UnitConversionHelper which conversion to apply: Convert calls ToDisplay
 * and ConvertBack calls FromDisplay.
 */
using System;
using System.Globalization;
using CommonServiceLocator;
using Microsoft.Maui.Controls;
using ZalreTia.FENSALIX.Helpers;
using ZalreTia.Interfaces.Consts;

namespace ZalreTia.Forms.Converters
{
    /// <summary>
    /// Derives from BindableObject so that MeasureUnit can itself take a binding.
    /// </summary>
    public class MeasureUnitConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// The default 0 means no unit, and both directions then pass the value through unchanged.
        /// </summary>
        public static readonly BindableProperty MeasureUnitProperty =
            BindableProperty.Create("MeasureUnit", typeof(int), typeof(MeasureUnitConverter), 0, BindingMode.OneWay);
        public int MeasureUnit
        {
            get { return (int)GetValue(MeasureUnitProperty); }
            set { SetValue(MeasureUnitProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both services are fetched from the global service locator on every call, so the
            // container must be set up before any binding evaluates.
            var constService = ServiceLocator.Current.GetInstance<IConstService>();
            var conversionHelper = ServiceLocator.Current.GetInstance<UnitConversionHelper>();
            
            if (MeasureUnit != 0)
            {
                var measureUnit = constService.UnitOfMeasurement.Get(MeasureUnit);
                // The value is unboxed as double, so the bound source must be a double; an int or
                // null throws here.
                return conversionHelper.ToDisplay((double)value, measureUnit.TypeOfMeasurement);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var constService = ServiceLocator.Current.GetInstance<IConstService>();
            var conversionHelper = ServiceLocator.Current.GetInstance<UnitConversionHelper>();

            if (MeasureUnit != 0)
            {
                var measureUnit = constService.UnitOfMeasurement.Get(MeasureUnit);
                // The edited value must also arrive as a boxed double, because the same unboxing
                // cast applies in this direction.
                return conversionHelper.FromDisplay((double)value, measureUnit.TypeOfMeasurement);
            }

            return value;
        }
    }
}
