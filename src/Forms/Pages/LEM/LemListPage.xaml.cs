using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Converters;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.LEM
{
    public partial class LemListPage : TelvavikPathContentPage
    {
        /// <summary>
        /// Builds the page in code; MemberNotNull holds only because lemsList is always assigned
        /// below, so keep that assignment unconditional.
        /// </summary>
        [MemberNotNull(nameof(lemsList))]
        private void InitializeComponent()
        {
            var inverseBooleanConverter = new InverseBooleanConverter();
            var primaryColorConverter = new PrimaryColorConverter();

            Resources = new ResourceDictionary
            {
                { "cnvTime", new TimeConverter() },
                { "cnvDate", new DateConverter() },
                { "cnvInverseBoolean", inverseBooleanConverter },
                { "cnvItalicFont", new ItalicFontConverter() },
                { "cnvPrimaryColor", primaryColorConverter },
                { "cnvBoolToOpacity", new BooleanToOpacityConverter() }
            };

            object FindResource(string key)
            {
                if (Resources.TryGetValue(key, out var value))
                {
                    return value;
                }
                return Application.Current?.Resources[key];
            }

            var textConverter = (IValueConverter)FindResource("TextConverter");

            SetBinding(Page.TitleProperty, new Binding("Texts", converter: textConverter, converterParameter: "group:Mobile_TimeRecording;key:LemListPage_ListOfLems"));
            AutomationId = "LemListPage";

            var rootLayout = new AbsoluteLayout();

            var contentGrid = new Grid();
            AbsoluteLayout.SetLayoutBounds(contentGrid, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(contentGrid, AbsoluteLayoutFlags.All);
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var headerGrid = new Grid();
            Grid.SetRow(headerGrid, 0);

            var showUploadedToggle = new StackLayout
            {
                Opacity = 0.6,
                IsClippedToBounds = false,
                AutomationId = "ShowUploadedLemsButton"
            };
            Grid.SetColumn(showUploadedToggle, 0);
            Grid.SetRow(showUploadedToggle, 0);
            showUploadedToggle.SetBinding(VisualElement.BackgroundColorProperty, new Binding("ShowUploaded", converter: primaryColorConverter));
            var toggleTap = new TapGestureRecognizer();
            toggleTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowUploadedCommand", BindingMode.OneWay));
            showUploadedToggle.GestureRecognizers.Add(toggleTap);

            var toggleRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(20)
            };

            var visibleIcon = new FontAwesomeLabel
            {
                FontSize = 30,
                Margin = new Thickness(10, 0),
                VerticalTextAlignment = TextAlignment.Center
            };
            visibleIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_visible);
            visibleIcon.TextColor = (Color)FindResource("white");
            visibleIcon.SetValue(FontAwesomeLabel.CurvedBackgroundColorProperty, Colors.Transparent);
            visibleIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowUploaded", BindingMode.OneWay));
            visibleIcon.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("ShowUploadedCommand", BindingMode.OneWay));
            toggleRow.Children.Add(visibleIcon);

            var hiddenIcon = new FontAwesomeLabel
            {
                FontSize = 30,
                Margin = new Thickness(10, 0),
                VerticalTextAlignment = TextAlignment.Center
            };
            hiddenIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_hidden);
            hiddenIcon.TextColor = (Color)FindResource("white");
            hiddenIcon.SetValue(FontAwesomeLabel.CurvedBackgroundColorProperty, Colors.Transparent);
            hiddenIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowUploaded", BindingMode.OneWay, inverseBooleanConverter));
            hiddenIcon.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("ShowUploadedCommand", BindingMode.OneWay));
            toggleRow.Children.Add(hiddenIcon);

            var uploadedVisibleLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.White,
                AutomationId = "UploadedLemsAreVisible"
            };
            uploadedVisibleLabel.SetBinding(Label.TextProperty, new Binding("Texts", converter: textConverter, converterParameter: "group:Mobile_TimeRecording;key:LemListPage_UploadedLemsAreVisible"));
            uploadedVisibleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowUploaded", BindingMode.OneWay));
            toggleRow.Children.Add(uploadedVisibleLabel);

            var uploadedHiddenLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                TextColor = Colors.White,
                AutomationId = "UploadedLemsAreHidden"
            };
            uploadedHiddenLabel.SetBinding(Label.TextProperty, new Binding("Texts", converter: textConverter, converterParameter: "group:Mobile_TimeRecording;key:LemListPage_UploadedLemsAreHidden"));
            uploadedHiddenLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowUploaded", BindingMode.OneWay, inverseBooleanConverter));
            toggleRow.Children.Add(uploadedHiddenLabel);

            showUploadedToggle.Children.Add(toggleRow);
            headerGrid.Children.Add(showUploadedToggle);
            contentGrid.Children.Add(headerGrid);

            lemsList = new ExtendedCollectionView
            {
                AutomationId = "LemList",
                IsGrouped = true
            };
            Grid.SetRow(lemsList, 1);
            AbsoluteLayout.SetLayoutBounds(lemsList, new Rect(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(lemsList, AbsoluteLayoutFlags.All);
            lemsList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("GroupedLems"));
            lemsList.SetBinding(ExtendedCollectionView.ItemTappedCommandProperty, new Binding("LemEditCommand"));

            var groupHeaderTemplate = new DataTemplate();
            var groupHeaderLoader = new LemGroupHeaderTemplateLoader
            {
                parentValues = new object[] { groupHeaderTemplate, lemsList, contentGrid, rootLayout, this },
                root = this
            };
            groupHeaderTemplate.LoadTemplate = groupHeaderLoader.LoadDataTemplate;
            lemsList.GroupHeaderTemplate = groupHeaderTemplate;

            var itemTemplate = new DataTemplate();
            var itemLoader = new LemItemTemplateLoader
            {
                parentValues = new object[] { itemTemplate, lemsList, contentGrid, rootLayout, this },
                root = this
            };
            itemTemplate.LoadTemplate = itemLoader.LoadDataTemplate;
            lemsList.ItemTemplate = itemTemplate;

            var footerMargin = new OnPlatform<Thickness>();
            footerMargin.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = new Thickness(0, 40) });
            footerMargin.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = new Thickness(0, 30) });
            var footer = new StackLayout();
            footer.Children.Add(new ContentView
            {
                Margin = footerMargin,
                Content = new Label()
            });
            lemsList.Footer = footer;
            contentGrid.Children.Add(lemsList);

            var loadingOverlay = new ContentView
            {
                BackgroundColor = (Color)FindResource("lighterGray"),
                Opacity = 0.5
            };
            Grid.SetRow(loadingOverlay, 1);
            loadingOverlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoadingData"));
            contentGrid.Children.Add(loadingOverlay);

            var loadingPanel = new StackLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(loadingPanel, 1);

            var busyIndicator = new BusyIndicator
            {
                AutomationId = "ActivityIndicator"
            };
            busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, new Binding("IsLoadingData"));
            busyIndicator.AnimationContentColor = (Color)FindResource("primary");
            loadingPanel.Children.Add(busyIndicator);

            var loadingLabel = new Label();
            loadingLabel.SetBinding(Label.TextProperty, new Binding("Texts", converter: textConverter, converterParameter: "group:Mobile_Main;key:LemListPage_LoadingData"));
            loadingLabel.FontSize = Device.GetNamedSize(NamedSize.Small, loadingLabel.GetType());
            loadingLabel.TextColor = (Color)FindResource("primary");
            loadingLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoadingData"));
            loadingPanel.Children.Add(loadingLabel);

            contentGrid.Children.Add(loadingPanel);
            rootLayout.Children.Add(contentGrid);

            var addButton = new FontAwesomeButton
            {
                AutomationId = "AddLemFromList",
                Text = Icon.FA_plus,
                CornerRadius = 30,
                HeightRequest = 60,
                WidthRequest = 60,
                FontSize = 30
            };
            AbsoluteLayout.SetLayoutBounds(addButton, new Rect(0.94, 0.96, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(addButton, AbsoluteLayoutFlags.PositionProportional);
            addButton.TextColor = (Color)FindResource("white");
            addButton.BackgroundColor = (Color)FindResource("primary");
            addButton.SetBinding(Button.CommandProperty, new Binding("LemAddCommand", BindingMode.OneWay));
            rootLayout.Children.Add(addButton);

            Content = rootLayout;
        }
    }
}
