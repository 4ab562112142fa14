/*
 * Turns a value into a visibility bool that can be inverted. The result is the value's boolean
 * form, flipped when the parameter parses as true.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Converters
{
    public class WorkerIconVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object isNegationParameter, CultureInfo culture)
        {
            // Convert.ToBoolean treats null as false, treats a nonzero number as true and parses
            // "True" or "False" text; any other string throws.
            if (System.Convert.ToBoolean(value))
            {
                // The parameter goes through bool.Parse, so text other than true or false (in any
                // letter case) throws, while a null parameter means no negation.
                if (isNegationParameter != null && bool.Parse(isNegationParameter.ToString()))
                {
                return false;
                }
                else
                return true;
            }
            else
            {
                if (isNegationParameter != null && bool.Parse(isNegationParameter.ToString()))
                {
                return true;
                }
                else
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
