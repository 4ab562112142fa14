/*
 * Colors the jobsite synchronization indicator from a ChangeJobsiteViewModel. It is gray when
 * there is no unsynchronized-items summary, and otherwise green if IsFullySynchronized is true and
 * yellow if not. Any other bound value gives transparent.
 */
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Maui.Controls;
using ZalreTia.ViewModel.Landing;

namespace ZalreTia.Forms.Converters
{
    public class SynchronizationColorConverter : IValueConverter
    {
        public object Convert(object bindng, Type targetType, object parameter, CultureInfo culture)
        {
            Application.Current.Resources.TryGetValue("darkYellow", out var darkYellow);
            Application.Current.Resources.TryGetValue("darkGreen", out var darkGreen);
            Application.Current.Resources.TryGetValue("gray", out var grayColor);

            switch (bindng)
            {
                case ChangeJobsiteViewModel viewModel:
                {
                    var defaultColor = grayColor ?? MauiConsts.Colors.DarkGray;

                    // A null summary and an empty one are treated alike, so IsFullySynchronized is
                    // only read once the summary has entries.
                    if (viewModel.UnsynchronizedItemsSummary == null || !viewModel.UnsynchronizedItemsSummary.Any())
                    {
                        return defaultColor;
                    }
                    
                    // The fallbacks differ from the resource names: a missing darkGreen gives
                    // green and a missing darkYellow gives orange.
                    return viewModel.IsFullySynchronized ? darkGreen ?? MauiConsts.Colors.Green : darkYellow ?? MauiConsts.Colors.Orange;
                }
                default:
                    return MauiConsts.Colors.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string) value;
        }
    }
}
