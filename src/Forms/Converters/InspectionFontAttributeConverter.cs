/*
 * Picks font attributes for an inspection row from its IsAssignedToMe and IsHarmed flags. Assigned
 * rows are bold, harmed rows are italic, rows with both flags get both, and any value that is not
 * an InspectionViewModel gets plain text.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using ZalreTia.ViewModel.Inspections.InspectionListPage;

namespace ZalreTia.Forms.Converters
{
    public class InspectionFontAttributeConverter : IValueConverter
    {

        public object Convert(object bindng, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(bindng is InspectionViewModel inspection)) return FontAttributes.None;

            // The combined case is tested first; otherwise the single-flag checks below would
            // return before both attributes could apply.
            if (inspection.IsAssignedToMe && inspection.IsHarmed) return FontAttributes.Italic | FontAttributes.Bold;

            if (inspection.IsHarmed) return FontAttributes.Italic;

            if (inspection.IsAssignedToMe) return FontAttributes.Bold;

            return FontAttributes.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string) value;
        }
    }
}
