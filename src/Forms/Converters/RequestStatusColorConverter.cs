/*
 * Colors a request list item by its status. A harmed item is always white, whatever its status.
 * Otherwise Status is compared with values from the const service: New and RequisitionCreated give
 * gray, ForRework and ForApproval yellow, Rejected red and Approved green. Resource colors are
 * used when present and built-in ones otherwise. A non-request value or an unmatched status gives
 * transparent.
 */
using System;
using System.Globalization;
using CommonServiceLocator;
using Microsoft.Maui.Controls;
using ZalreTia.Interfaces.Consts;
using ZalreTia.ViewModel.Requests.RequestListPage;

namespace ZalreTia.Forms.Converters
{
    public class RequestStatusColorConverter : IValueConverter
    {
        public object Convert(object bindng, Type targetType, object parameter, CultureInfo culture)
        {
            if (bindng is RequestListItemViewModel viewModel)
            {
                // Checked before any resource lookup or service call, so harmed items return
                // without the status being read.
                if (viewModel.IsHarmed)
                {
                Application.Current.Resources.TryGetValue("white", out var white);
                return white ?? MauiConsts.Colors.White;
                }

                Application.Current.Resources.TryGetValue("darkRed", out var red);
                Application.Current.Resources.TryGetValue("darkYellow", out var yellow);
                Application.Current.Resources.TryGetValue("darkGreen", out var green);
                Application.Current.Resources.TryGetValue("gray", out var gray);

                // The status values come from the const service at run time, so the comparisons
                // below follow whatever that service holds.
                var constService = ServiceLocator.Current.GetInstance<IConstService>();
                
                // The checks run in order and the first match wins.
                if (viewModel.Status == constService.RequestStatus.New)
                {
                    return gray ?? MauiConsts.Colors.Gray;
                }

                if (viewModel.Status == constService.RequestStatus.ForRework)
                {
                    return yellow ?? MauiConsts.Colors.Gold;
                }
                if (viewModel.Status == constService.RequestStatus.ForApproval)
                {
                    return yellow ?? MauiConsts.Colors.Gold;
                }
                if (viewModel.Status == constService.RequestStatus.Rejected)
                {
                    return red ?? MauiConsts.Colors.Red;
                }
                if (viewModel.Status == constService.RequestStatus.Approved)
                {
                    return green ?? MauiConsts.Colors.Green;
                }
                if (viewModel.Status == constService.RequestStatus.RequisitionCreated)
                {
                    return gray ?? MauiConsts.Colors.Gray;
                }
            }

            // Reached both for a value that is not a RequestListItemViewModel and for a status
            // that matches none of the six checks.
            return MauiConsts.Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (string) value;
        }
    }
}
