using ZalreTia.Forms.Services;
using ZalreTia.ViewModel;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.Forms.Services.Navigation;
using ZalreTia.Model;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Inspections;

public partial class InspectionTaskPage : TelvavikPathContentPage
{
    /// <summary>
    /// Each row gets its own grid; the bindings resolve against that row's item, which must expose
    /// Label, Description and DescriptionIsVisible.
    /// </summary>
    DataTemplate LoadDataTemplate() => new DataTemplate(() =>
    {
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        // The "primary" and "gray" resources must exist and hold a Color, or building the row
        // throws.
        var iconLabel = new FontAwesomeLabel
        {
            FontSize =15,
            Margin = new Thickness(3,0),
            VerticalTextAlignment = TextAlignment.Center,
            IconAwesomeTag = Icon.FA_warehouse,
            TextColor = (Color)Application.Current.Resources["primary"],
            CurvedBackgroundColor = Colors.Transparent
        };
        Grid.SetRow(iconLabel, 0);
        Grid.SetColumn(iconLabel, 0);

        grid.Children.Add(iconLabel);

        var label = new Label
        {
            Margin = new Thickness(3,3,3,0),
        };
        Grid.SetRow(label, 0);
        Grid.SetColumn(label, 1);
        label.SetBinding(Label.TextProperty,
            new Binding { Path = "Label" });

        grid.Children.Add(label);

        var description = new Label
        {
            Margin = new Thickness(3,0),
            FontSize = 10,
            TextColor = (Color)Application.Current.Resources["gray"],
        };
        // Column 1 keeps the description under the phase label rather than under the icon.
        Grid.SetRow(description, 1);
        Grid.SetColumn(description, 1);
        description.SetBinding(Label.TextProperty,
            new Binding { Path = "Description" });
        // When hidden, the Auto-sized second row takes no height.
        description.SetBinding(Label.IsVisibleProperty,
            new Binding { Path = "DescriptionIsVisible" });

        grid.Children.Add(description);

        return grid;
    });
}
