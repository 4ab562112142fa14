/*
 * Builds the list page's whole interface in code and binds it to the page's binding context: a
 * header toggle driven by ShowUploaded, a grouped list of GroupedLems, a loading overlay driven by
 * IsLoadingData, and a floating add button. InitializeComponent fills the page Resources first,
 * then builds the layout. Group headers and rows are produced on demand by two loader classes
 * whose LoadDataTemplate methods are wired into DataTemplate.LoadTemplate. Those loaders read
 * converters and colours back through the page's FindResource. Row buttons reach page-level
 * commands through lemsList's BindingContext.
 */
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
using Microsoft.Maui.Controls.Xaml;

namespace ZalreTia.Forms.Pages.LEM
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LemListPage : TelvavikPathContentPage
    {
        /// <summary>
        /// Assigned only in InitializeComponent; row templates use it as the binding source for the
        /// delete and locked commands.
        /// </summary>
        private ExtendedCollectionView lemsList;

        /// <summary>
        /// Declared first: PushViewAsync(Type) calls the first constructor with the view model.
        /// </summary>
        public LemListPage(PageViewModel pageViewModel) : base(pageViewModel)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the same interface without passing a view model to the base constructor.
        /// </summary>
        public LemListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MemberNotNull tells nullable analysis that lemsList is set when this returns. Resources
        /// are filled before anything else because the local FindResource checks them first, and
        /// the row loaders later look up the cnv keys there. The local helper falls back to
        /// Application.Current.Resources and only yields null when there is no current application,
        /// unlike the throwing page method. Controls come in pairs bound to ShowUploaded, one
        /// directly and one through the inverse converter, so exactly one of each pair shows. The
        /// overlay and loading panel share grid row 1 with the list and are added after it, so they
        /// draw on top. The add button sits at 94% across and 96% down the AbsoluteLayout.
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

        /// <summary>
        /// Returns a new template on every call; the group header loader calls CreateContent on it
        /// straight away, so each header gets its own grid.
        /// </summary>
        private DataTemplate CreateDateCellTemplate()
        {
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
                // Binds to the Date of the header's binding context, formatted by the cnvDate
                // converter from the page Resources.
                label.SetBinding(
                    Label.TextProperty,
                    new Binding("Date", BindingMode.OneWay, (IValueConverter)FindResource("cnvDate")));

                grid.Children.Add(label);
                return grid;
            });
        }

        /// <summary>
        /// Resolution order is page Resources, then application Resources. For example, "darkGreen"
        /// is not among the six page keys, so it comes from the application. A key missing from
        /// both throws KeyNotFoundException naming the key, instead of returning null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;

            var application = Application.Current;
            if (application?.Resources != null && application.Resources.TryGetValue(key, out value))
                return value;

            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }

        /// <summary>
        /// Builds the date header of each group from CreateDateCellTemplate.
        /// </summary>
        private sealed class LemGroupHeaderTemplateLoader
        {
            internal object[] parentValues;
            /// <summary>
            /// Page that supplies FindResource and lemsList to the template code.
            /// </summary>
            internal LemListPage root;

            /// <summary>
            /// Called by the list for each group header and returns one freshly built header grid.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return root.CreateDateCellTemplate().CreateContent();
            }
        }

        /// <summary>
        /// Builds one lem row, as the LemListViewModelEditTemplate of LemListPage.xaml describes it.
        /// </summary>
        private sealed class LemItemTemplateLoader
        {
            internal object[] parentValues;
            internal LemListPage root;

            /// <summary>
            /// Called once per row. The grid has four columns: name and label stretch in column 0,
            /// total hours sits in column 1, column 2 holds either the delete or the padlock panel,
            /// and column 3 is a fixed 20 units wide for the sync markers.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Looks up the same converter instances that InitializeComponent stored under
                // these keys.
                var primaryColorConverter = (IValueConverter)root.FindResource("cnvPrimaryColor");
                var italicFontConverter = (IValueConverter)root.FindResource("cnvItalicFont");
                var inverseBooleanConverter = (IValueConverter)root.FindResource("cnvInverseBoolean");

                var grid = new Grid
                {
                    AutomationId = "ListViewItem",
                    Padding = new Thickness(10, 0)
                };
                // IsHarmed drives the row's background, opacity and the italic state of every text
                // label, each through its own converter.
                grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsHarmed", converter: primaryColorConverter, converterParameter: "white"));
                grid.SetBinding(VisualElement.OpacityProperty, new Binding("IsHarmed", converter: (IValueConverter)root.FindResource("cnvBoolToOpacity"), converterParameter: "0.7"));
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 20 });

                var namePanel = new StackLayout
                {
                    Margin = new Thickness(10, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(namePanel, 0);
                var teamLabel = new Label
                {
                    AutomationId = "TeamLabel",
                    VerticalOptions = LayoutOptions.Center
                };
                teamLabel.SetBinding(Label.TextProperty, new Binding("TeamName"));
                teamLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", converter: italicFontConverter));
                namePanel.Children.Add(teamLabel);
                var lemLabel = new Label
                {
                    AutomationId = "LemLabel",
                    VerticalOptions = LayoutOptions.Center
                };
                // The second line is shown only when IsLabelVisible is true.
                lemLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLabelVisible"));
                lemLabel.SetBinding(Label.TextProperty, new Binding("Label"));
                lemLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", converter: italicFontConverter));
                namePanel.Children.Add(lemLabel);
                grid.Children.Add(namePanel);

                var totalHours = new Label
                {
                    AutomationId = "TotalHours",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetColumn(totalHours, 1);
                totalHours.SetBinding(Label.TextProperty, new Binding("TotalHours", converter: (IValueConverter)root.FindResource("cnvTime")));
                totalHours.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", converter: italicFontConverter));
                grid.Children.Add(totalHours);

                var removePanel = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetColumn(removePanel, 2);
                // Delete and padlock panels share column 2; IsReadOnly and its inverse ensure only
                // one is visible at a time.
                removePanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: inverseBooleanConverter));
                var removeButton = new FontAwesomeLabel
                {
                    AutomationId = "RemoveLemButton",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    HeightRequest = 45,
                    WidthRequest = 30,
                    FontSize = 20,
                    Margin = new Thickness(10)
                };
                removeButton.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_trash_alt);
                removeButton.SetValue(FontAwesomeLabel.CurvedBackgroundColorProperty, Colors.Transparent);
                // Colour follows IsNotHarmed rather than IsHarmed, so the icon colour is the
                // opposite of the row background rule.
                removeButton.SetBinding(Label.TextColorProperty, new Binding("IsNotHarmed", converter: primaryColorConverter, converterParameter: "white"));
                // The row's BindingContext is the item itself, so the command is taken from the
                // list's BindingContext through Source. The "." binding below then passes the
                // tapped item as the parameter.
                removeButton.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.LemDeleteCommand", source: root.lemsList));
                removeButton.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
                removePanel.Children.Add(removeButton);
                grid.Children.Add(removePanel);

                var lockedPanel = new StackLayout { Orientation = StackOrientation.Horizontal };
                Grid.SetColumn(lockedPanel, 2);
                lockedPanel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly"));
                var padlockIcon = new FontAwesomeLabel
                {
                    AutomationId = "PadlockIcon",
                    TextColor = (Color)root.FindResource("gray"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    HeightRequest = 45,
                    WidthRequest = 30,
                    FontSize = 20
                };
                padlockIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_locked);
                padlockIcon.SetValue(FontAwesomeLabel.CurvedBackgroundColorProperty, Colors.Transparent);
                // Only Android gets a margin; other platforms keep the default zero Thickness.
                var padlockMargin = new OnPlatform<Thickness>();
                padlockMargin.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = new Thickness(10) });
                padlockIcon.Margin = padlockMargin;
                // Also resolved through the list's BindingContext, but without a command
                // parameter.
                padlockIcon.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.LemLockedCommand", source: root.lemsList));
                lockedPanel.Children.Add(padlockIcon);
                grid.Children.Add(lockedPanel);

                var readyToSyncIndicator = new BoxView
                {
                    AutomationId = "ReadyToSyncIndicator",
                    BackgroundColor = (Color)root.FindResource("darkGreen"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(6, 10),
                    WidthRequest = 3
                };
                Grid.SetColumn(readyToSyncIndicator, 3);
                // Green bar shown when IsReadyToSync is true; the transparent bar below takes its
                // place otherwise.
                readyToSyncIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadyToSync"));
                grid.Children.Add(readyToSyncIndicator);

                var notReadyToSyncIndicator = new BoxView
                {
                    BackgroundColor = Colors.Transparent,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(6, 10),
                    WidthRequest = 3
                };
                Grid.SetColumn(notReadyToSyncIndicator, 3);
                notReadyToSyncIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadyToSync", converter: inverseBooleanConverter));
                grid.Children.Add(notReadyToSyncIndicator);

                var busyIndicator = new BusyIndicator
                {
                    Margin = new Thickness(4, 0, 0, 0),
                    AnimationContentColor = (Color)root.FindResource("primary"),
                    HeightRequest = 15,
                    WidthRequest = 15,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(busyIndicator, 3);
                // Shares column 3 with the sync bars and is added after them, so it draws over
                // them while IsReadyToSyncRequestPending is true.
                busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, new Binding("IsReadyToSyncRequestPending"));
                grid.Children.Add(busyIndicator);

                return grid;
            }
        }
    }
}
