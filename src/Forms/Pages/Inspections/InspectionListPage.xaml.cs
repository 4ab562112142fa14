using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Pages.Custom;

namespace ZalreTia.Forms.Pages.Inspections
{
    public partial class InspectionListPage : TelvavikPathContentPage
    {
        private DataTemplate CreatePlannedDateTemplate()
        {
            // The factory runs for every item shown, so each gets its own grid and label.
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
                    FontAttributes = FontAttributes.Bold,
                    TextColor = (Color)FindResource("primary")
                };
                // PlannedDate comes from each item's binding context; OneWay never writes back.
                label.SetBinding(Label.TextProperty,
                    new Binding("PlannedDate", BindingMode.OneWay, (IValueConverter)FindResource("cnvDate")));

                grid.Children.Add(label);
                return grid;
            });
        }

        /// <summary>
        /// Page resources win over application ones with the same key; a key found in neither gives
        /// null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
