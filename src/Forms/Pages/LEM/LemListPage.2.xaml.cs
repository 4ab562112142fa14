using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Pages.Custom;

namespace ZalreTia.Forms.Pages.LEM
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LemListPage : TelvavikPathContentPage
    {
        private DataTemplate CreateDateCellTemplate()
        {
            // The factory runs once per cell, so these resource lookups happen as each cell is
            // built; a missing key or wrong type throws then, not when the page is created.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(0, 10),
                    BackgroundColor = (Color)FindResource("lighterGray")
                };

                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    BackgroundColor = (Color)FindResource("lighterGray"),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = (Color)FindResource("primary")
                };
                label.SetBinding(
                    Label.TextProperty,
                    new Binding("Date", BindingMode.OneWay, (IValueConverter)FindResource("cnvDate")));

                grid.Children.Add(label);
                return grid;
            });
        }

        private object FindResource(string key)
        {
            // Page resources take precedence over application resources with the same key; a key
            // found in neither throws instead of returning null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            var application = Application.Current;
            if (application?.Resources != null && application.Resources.TryGetValue(key, out value))
                return value;

            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
