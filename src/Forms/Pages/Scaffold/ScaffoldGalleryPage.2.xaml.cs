using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Scaffold;

public partial class ScaffoldGalleryPage : TelvavikPathContentPage
{
    /// <summary>
    /// Looks in the page's own resources first and falls back to the application's; a key missing
    /// from both makes the application indexer throw.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        return Application.Current.Resources[key];
    }

    private DataTemplate CreateScaffoldTemplate()
    {
        // The factory runs once per realized row, so every row gets fresh controls rather than
        // sharing instances.
        return new DataTemplate(() =>
        {
            var grid = new Grid
            {
                BackgroundColor = (Color)FindResource("lighterGray")
            };
            // Each templated row gets its own name scope, so the ProjectLabel and AreaLabel names
            // registered below do not collide across rows.
            var nameScope = new NameScope();
            NameScope.SetNameScope(grid, nameScope);
            // Column 0 takes the remaining width for the text, column 1 sizes to the action icons,
            // so the icons never get squeezed by long descriptions.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var infoLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 4)
            };
            // The "0.4" parameter is handed to the converter, which decides the opacity from
            // HasNoImages; rows without photos appear faded.
            infoLayout.SetBinding(VisualElement.OpacityProperty,
                new Binding("HasNoImages", BindingMode.OneWay, (IValueConverter)FindResource("cnvBoolToOpacity"), "0.4"));

            var headerLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 10, 0)
            };

            var scaffoldLabel = new Label
            {
                AutomationId = "GalleryScaffoldId"
            };
            scaffoldLabel.SetBinding(Label.TextColorProperty,
                new Binding("HasImages", converter: (IValueConverter)FindResource("cnvPrimaryColor")));
            scaffoldLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
            scaffoldLabel.FontAttributes = FontAttributes.Bold;
            scaffoldLabel.SetBinding(Label.TextProperty, new Binding("Label"));
            headerLayout.Children.Add(scaffoldLabel);

            var projectLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Margin = new Thickness(2, 2, 2, 0),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            projectLabel.SetBinding(Label.TextProperty, new Binding("ProjectName", BindingMode.OneWay));
            ((INameScope)nameScope).RegisterName("ProjectLabel", projectLabel);
            // StyleId is only filled in when still null, keeping any value set earlier while
            // giving the label a stable identifier otherwise.
            projectLabel.StyleId ??= "ProjectLabel";
            headerLayout.Children.Add(projectLabel);

            var areaLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                Margin = new Thickness(2, 2, 2, 0),
                LineBreakMode = LineBreakMode.TailTruncation
            };
            areaLabel.SetBinding(Label.TextProperty, new Binding("AreaName", BindingMode.OneWay));
            ((INameScope)nameScope).RegisterName("AreaLabel", areaLabel);
            areaLabel.StyleId ??= "AreaLabel";
            headerLayout.Children.Add(areaLabel);

            infoLayout.Children.Add(headerLayout);

            var descriptionLabel = new Label
            {
                Margin = new Thickness(10, 0, 10, 0)
            };
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
            descriptionLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            descriptionLabel.LineBreakMode = LineBreakMode.WordWrap;
            infoLayout.Children.Add(descriptionLabel);

            grid.Children.Add(infoLayout);

            var actionLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.End,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(10, 0, 10, 0)
            };
            Grid.SetColumn(actionLayout, 1);

            // Builds one fixed-size 45x45 tappable icon; the three actions differ only by id,
            // glyph, colour key and command path.
            FontAwesomeLabel CreateActionIcon(string automationId, string icon, string colorKey, string commandPath)
            {
                var actionIcon = new FontAwesomeLabel
                {
                    AutomationId = automationId,
                    HeightRequest = 45,
                    WidthRequest = 45,
                    Margin = new Thickness(10),
                    FontSize = 20,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                actionIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, icon);
                actionIcon.TextColor = (Color)FindResource(colorKey);
                // The command lives on the page's view model, not the row item, so the binding
                // reaches it through the Gallery element's BindingContext; without the explicit
                // source it would resolve against the scaffold row and find nothing.
                actionIcon.SetBinding(FontAwesomeLabel.CommandProperty,
                    new Binding(commandPath, BindingMode.OneWay, source: Gallery));
                // Passes the row's own item to the page-level command, so one shared command knows
                // which scaffold to act on.
                actionIcon.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
                return actionIcon;
            }

            actionLayout.Children.Add(CreateActionIcon("AddPhoto", Icon.FA_image, "gray", "BindingContext.UseGalleryCommand"));
            actionLayout.Children.Add(CreateActionIcon("TakePhoto", Icon.FA_camera_alt, "gray", "BindingContext.UseCameraCommand"));
            actionLayout.Children.Add(CreateActionIcon("RemoveGalleryScaffold", Icon.FA_trash_alt, "primary", "BindingContext.RemoveAllScaffoldPicturesCommand"));

            grid.Children.Add(actionLayout);
            return grid;
        });
    }
}
