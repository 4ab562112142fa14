namespace ZalreTia.Forms.Pages.LEM;

using System.Diagnostics.CodeAnalysis;
using Controls;
using Converters;
using Custom;
using global::Microsoft.Maui;
using global::Microsoft.Maui.Controls;
using global::Microsoft.Maui.Controls.Internals;
using global::Microsoft.Maui.Graphics;
using global::Microsoft.Maui.Layouts;

public partial class WorkPackageTimeSheetPage : TelvavikPathContentPage
{
    /// <summary>
    /// Builds the page in code; List is assigned first so it exists for MemberNotNull and can be
    /// registered in the name scope before any binding refers to it.
    /// </summary>
    [MemberNotNull(nameof(List))]
    private void InitializeComponent()
    {
        List = new ExtendedCollectionView();
        var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);
        nameScope.RegisterName("List", List);
        if (List.StyleId == null)
        {
            List.StyleId = "List";
        }

        var resources = new ResourceDictionary
        {
            { "cnvFontSize", new HeightToFontSizeConverter() },
            { "TimeConverter", new TimeConverter() },
            { "cnvInverseBoolean", new InverseBooleanConverter() },
            { "WorkerIconVisibilityConverter", new WorkerIconVisibilityConverter() },
            { "IsFullHdConverter", new IsFullHdConverter() },
        };
        Resources = resources;

        var clockStyle = new Style(typeof(Label));
        clockStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("gray") });
        clockStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
        clockStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
        clockStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent });
        clockStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.NoWrap });
        clockStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
        clockStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
        resources.Add("displayLabelStyleClock", clockStyle);

        var durationStyle = new Style(typeof(Label));
        durationStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
        durationStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("primary") });
        durationStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
        durationStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
        durationStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.Transparent });
        durationStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.NoWrap });
        resources.Add("displayLabelStyleDuration", durationStyle);

        AutomationId = "WorkPackageListPage";

        var rootLayout = new AbsoluteLayout();

        List.AutomationId = "WorkPackagesList";
        AbsoluteLayout.SetLayoutBounds(List, new Rect(1.0, 1.0, 1.0, 1.0));
        AbsoluteLayout.SetLayoutFlags(List, AbsoluteLayoutFlags.All);
        List.SetBinding(ItemsView.ItemsSourceProperty, "WorkerList");
        List.IsGrouped = true;
        List.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        List.GroupHeaderTemplate = new DataTemplate(LoadGroupHeaderTemplate);
        List.ItemTemplate = new DataTemplate(LoadItemTemplate);

        var footer = new StackLayout();
        footer.Children.Add(new ContentView
        {
            Margin = new Thickness(0, 40),
            Content = new Label()
        });
        List.Footer = footer;
        rootLayout.Children.Add(List);

        var loadingOverlay = new StackLayout
        {
            BackgroundColor = Colors.White,
            Opacity = 0.75,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        AbsoluteLayout.SetLayoutBounds(loadingOverlay, new Rect(1.0, 1.0, 1.0, 1.0));
        AbsoluteLayout.SetLayoutFlags(loadingOverlay, AbsoluteLayoutFlags.All);
        loadingOverlay.SetBinding(VisualElement.IsVisibleProperty, "IsLoadingData");

        var loadingContent = new StackLayout
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            Opacity = 1.0,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
        AbsoluteLayout.SetLayoutBounds(loadingContent, new Rect(0.5, 0.5, -1, -1));
        AbsoluteLayout.SetLayoutFlags(loadingContent, AbsoluteLayoutFlags.PositionProportional);

        var activityIndicator = new ActivityIndicator
        {
            Color = (Color)GetStaticResource("primary")!,
            HeightRequest = 30.0,
            WidthRequest = 30.0,
            AutomationId = "ActivityIndicator",
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoadingData");
        loadingContent.Children.Add(activityIndicator);

        var loadingLabel = new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            HorizontalOptions = LayoutOptions.Center,
            TextColor = (Color)GetStaticResource("primary")!
        };
        loadingLabel.SetBinding(Label.TextProperty, new Binding(
            "Texts",
            converter: GetStaticResource("TextConverter") as IValueConverter,
            converterParameter: "group:Mobile_Main;key:RequestPage_LoadingData"));
        loadingContent.Children.Add(loadingLabel);

        loadingOverlay.Children.Add(loadingContent);
        rootLayout.Children.Add(loadingOverlay);
        Content = rootLayout;
    }

    /// <summary>
    /// Page resources win over application resources; a missing key yields null, which the Color
    /// casts turn into an exception.
    /// </summary>
    private object? GetStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }
        return null;
    }
}
