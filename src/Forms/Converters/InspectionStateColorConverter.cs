/*
 * Maps an inspection's ScaffoldTag to a status color: 0 gives red, 1 yellow and 2 green. A missing
 * tag, any other tag, or a value that is not an inspection gives gray. Each color is looked up in
 * the application resources first, and a built-in color is used when the key is missing.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;
using ZalreTia.ViewModel.Inspections.InspectionListPage;

namespace ZalreTia.Forms.Converters
{
    public class InspectionStateColorConverter : IValueConverter
    {
        public object Convert(object bindng, Type targetType, object parameter, CultureInfo culture)
        {
            // All four lookups run on every call, before the value is checked. A missing key
            // leaves its variable null, which triggers the ?? fallback.
            Application.Current.Resources.TryGetValue("darkRed", out var red);
            Application.Current.Resources.TryGetValue("darkYellow", out var yellow);
            Application.Current.Resources.TryGetValue("darkGreen", out var green);
            Application.Current.Resources.TryGetValue("gray", out var gray);

            if (bindng is InspectionViewModel viewModel)
            {
                if (viewModel.ScaffoldTag.HasValue)
                {
                    switch (viewModel.ScaffoldTag.Value)
                    {
                        // Unsafe
                        case 0:
                            return red ?? MauiConsts.Colors.Red;
                        // Safe with reprimand
                        case 1:
                            return yellow ?? MauiConsts.Colors.Gold;
                        // Safe
                        case 2:
                            return green ?? MauiConsts.Colors.Green;
                    }
                }
            }
            // Example: ScaffoldTag 3 matches no case, falls out of the switch and gets gray, the
            // same as a null tag.
            return gray ?? MauiConsts.Colors.Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string) value;
        }
    }
}
