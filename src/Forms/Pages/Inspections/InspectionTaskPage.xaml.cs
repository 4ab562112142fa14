/*
 * Builds the inspection task form in code. It is a scrollable grid of labelled inputs for
 * inspector, scaffold (with a barcode tap target), project, area, planned date and description,
 * with a tab switcher below. Every control binds by property name to the view model that the base
 * page sets as binding context. Captions come from the application's TextConverter, which reads
 * the view model's Texts with a Mobile_Main key. Toggles, selection changes and date acceptance
 * reach view model commands through EventToCommandBehavior or PickerPopupSettings.
 */
namespace ZalreTia.Forms.Pages.Inspections
{
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Devices;
    using Microsoft.Maui.Graphics;
    using ZalreTia.Forms.Behaviours;
    using ZalreTia.Forms.Controls;
    using ZalreTia.Forms.Converters;
    using ZalreTia.Forms.Pages.Custom;
    using Telerik.Maui.Controls;
    using ZalreTia.Forms.Services;
    using ZalreTia.ViewModel;
    using Microsoft.Maui.Controls.Xaml;
    using ZalreTia.ViewModel.Common;
    using ZalreTia.ViewModel.Inspections.InspectionTaskPage;

    public partial class InspectionTaskPage : TelvavikPathContentPage
    {
        /// <summary>
        /// These fields are only assigned inside InitializeComponent, which the constructor calls
        /// before anything else.
        /// </summary>
        private ScrollView MainScrollView;
        private Grid grid;
        private CustomRadAutoComplete InspectorPicker;
        private CustomRadAutoComplete ScaffoldPicker;
        private CustomRadComboBox ProjectPicker;
        private CustomRadComboBox AreaPicker;
        private MultilineEditor DescriptionEntry;

        /// <summary>
        /// The view model goes to the base page, which sets it as the binding context.
        /// </summary>
        public InspectionTaskPage(PageViewModel pageViewModel) : base(pageViewModel)
        {
            // Runs first, so the layout and all bindings exist before the save toolbar item is
            // attached.
            InitializeComponent();

            // The save button's visibility follows the view model's SaveButtonIsVisible.
            var viewModel = (InspectionTaskPageViewModel)pageViewModel;
            new UiHelpers.ToolbarItem(this, viewModel, nameof(InspectionTaskPageViewModel.SaveButtonIsVisible),
                new CustomToolBarItem { Command = viewModel.DoneCommand, AutomationId = "DoneTick", Priority = 1, Glyph = Icon.FA_check });
        }

        /// <summary>
        /// These attributes tell the compiler that all seven fields are non-null once this returns,
        /// so the constructor passes nullable checks without initialisers.
        /// </summary>
        [MemberNotNull(nameof(MainScrollView))]
        [MemberNotNull(nameof(grid))]
        [MemberNotNull(nameof(InspectorPicker))]
        [MemberNotNull(nameof(ScaffoldPicker))]
        [MemberNotNull(nameof(ProjectPicker))]
        [MemberNotNull(nameof(AreaPicker))]
        [MemberNotNull(nameof(DescriptionEntry))]
        private void InitializeComponent()
        {
            var mainScrollView = new ScrollView();
            var inputGrid = new Grid();
            var inspectorPicker = new CustomRadAutoComplete();
            var scaffoldPicker = new CustomRadAutoComplete();
            var projectPicker = new CustomRadComboBox();
            var areaPicker = new CustomRadComboBox();
            var descriptionEntry = new MultilineEditor();

            MainScrollView = mainScrollView;
            grid = inputGrid;
            InspectorPicker = inspectorPicker;
            ScaffoldPicker = scaffoldPicker;
            ProjectPicker = projectPicker;
            AreaPicker = areaPicker;
            DescriptionEntry = descriptionEntry;

            var primaryColorConverter = new PrimaryColorConverter();
            Resources = new ResourceDictionary();
            Resources.Add("cnvPrimaryColor", primaryColorConverter);

            var textConverter = (IValueConverter)Application.Current.Resources["TextConverter"];
            Binding TextBinding(string key) =>
                new Binding("Texts", converter: textConverter, converterParameter: "group:Mobile_Main;key:" + key);

            SetBinding(Page.TitleProperty, TextBinding("InspectionTaskPage_Title"));
            AutomationId = "InspectionTaskPage";

            var rootGrid = new Grid();
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            Grid.SetRow(mainScrollView, 0);

            var scrollGrid = new Grid();
            scrollGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            scrollGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var readyToSyncLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Spacing = 10.0,
                Padding = new Thickness(10.0)
            };
            Grid.SetRow(readyToSyncLayout, 0);
            readyToSyncLayout.SetBinding(VisualElement.IsVisibleProperty, "IsReadyToSyncIsVisible");

            var readyToSyncLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            readyToSyncLabel.SetBinding(Label.TextProperty, TextBinding("InspectionTaskPage_ReadyToSync"));
            readyToSyncLabel.SetBinding(Label.TextColorProperty,
                new Binding("IsReadyToSync", converter: primaryColorConverter, converterParameter: "black"));
            readyToSyncLayout.Children.Add(readyToSyncLabel);

            var readyToSyncSwitch = new Switch
            {
                AutomationId = "ReadyToSynchSwitcher",
                Margin = new Thickness(0.0, 0.0, 10.0, 0.0),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center
            };
            readyToSyncSwitch.SetBinding(Switch.IsToggledProperty, "IsReadyToSync", BindingMode.TwoWay);
            readyToSyncSwitch.SetBinding(VisualElement.IsEnabledProperty, "IsReadyToSyncIsEnabled");
            var toggledBehavior = new EventToCommandBehavior();
            toggledBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "Toggled");
            toggledBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "SwitchedReadyToSyncCommand", BindingMode.OneWay);
            readyToSyncSwitch.Behaviors.Add(toggledBehavior);
            readyToSyncLayout.Children.Add(readyToSyncSwitch);

            scrollGrid.Children.Add(readyToSyncLayout);

            Grid.SetRow(inputGrid, 1);
            inputGrid.RowSpacing = 0.0;
            inputGrid.Margin = new Thickness(20.0, 20.0, 20.0, 0.0);
            inputGrid.VerticalOptions = LayoutOptions.FillAndExpand;
            inputGrid.IsEnabled = true;
            inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
            for (int row = 0; row < 7; row++)
            {
                inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }
            inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var inspectorLabel = new Label { VerticalOptions = LayoutOptions.Center };
            inspectorLabel.SetBinding(Label.TextProperty, TextBinding("InspectionTaskPage_Inspector"));
            Grid.SetRow(inspectorLabel, 0);
            Grid.SetColumn(inspectorLabel, 0);
            inputGrid.Children.Add(inspectorLabel);

            var inspectorLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0.0, 3.0, 0.0, 3.0)
            };
            Grid.SetRow(inspectorLayout, 0);
            Grid.SetColumn(inspectorLayout, 1);

            inspectorPicker.AutomationId = "InspectorPicker";
            inspectorPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            inspectorPicker.SetBinding(CustomRadAutoComplete.SelectedItemProperty, "SelectedInspector");
            inspectorPicker.SetBinding(RadAutoComplete.ItemsSourceProperty, "InspectorList", BindingMode.TwoWay);
            inspectorPicker.SetBinding(CustomRadAutoComplete.IsMandatoryProperty, "InspectorIsMandatory");
            inspectorPicker.SetBinding(VisualElement.IsEnabledProperty, "InspectorIsEnabled");
            inspectorPicker.SetValue(RadAutoComplete.SearchThresholdProperty, 1);
            inspectorPicker.SetValue(RadAutoComplete.TextSearchPathProperty, "Label");
            inspectorPicker.SetValue(RadAutoComplete.CompletionModeProperty, AutoCompleteCompletionMode.Contains);
            inspectorPicker.SetValue(RadAutoComplete.DisplayModeProperty, AutoCompleteDisplayMode.Plain);
            inspectorPicker.SetValue(RadAutoComplete.KeyboardProperty, Keyboard.Text);
            var inspectorTemplate = new DataTemplate(() =>
            {
                var stackLayout = new StackLayout();
                var label = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(9.0)
                };
                label.FontSize = Device.GetNamedSize(NamedSize.Large, label.GetType());
                label.SetBinding(Label.TextProperty, "Label");
                stackLayout.Children.Add(label);
                return stackLayout;
            });
            inspectorPicker.SetValue(RadAutoComplete.SuggestionItemTemplateProperty, inspectorTemplate);
            inspectorLayout.Children.Add(inspectorPicker);
            inputGrid.Children.Add(inspectorLayout);

            var scaffoldLabel = new Label { VerticalOptions = LayoutOptions.Center };
            scaffoldLabel.SetBinding(Label.TextProperty, TextBinding("InspectionTaskPage_Scaffold"));
            Grid.SetRow(scaffoldLabel, 1);
            Grid.SetColumn(scaffoldLabel, 0);
            inputGrid.Children.Add(scaffoldLabel);

            var scaffoldLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0.0, 3.0, 0.0, 3.0)
            };
            Grid.SetRow(scaffoldLayout, 1);
            Grid.SetColumn(scaffoldLayout, 1);

            scaffoldPicker.AutomationId = "ScaffoldPicker";
            scaffoldPicker.HorizontalOptions = LayoutOptions.FillAndExpand;
            scaffoldPicker.SetBinding(CustomRadAutoComplete.SelectedItemProperty, "SelectedScaffold");
            scaffoldPicker.SetBinding(RadAutoComplete.ItemsSourceProperty, "ScaffoldList", BindingMode.TwoWay);
            scaffoldPicker.SetBinding(CustomRadAutoComplete.IsMandatoryProperty, "ScaffoldIsMandatory");
            scaffoldPicker.SetBinding(VisualElement.IsEnabledProperty, "ScaffoldIsEnabled");
            scaffoldPicker.SetValue(RadAutoComplete.SearchThresholdProperty, 1);
            scaffoldPicker.SetValue(RadAutoComplete.TextSearchPathProperty, "Label");
            scaffoldPicker.SetValue(RadAutoComplete.CompletionModeProperty, AutoCompleteCompletionMode.Contains);
            scaffoldPicker.SetValue(RadAutoComplete.DisplayModeProperty, AutoCompleteDisplayMode.Plain);
            scaffoldPicker.SetValue(RadAutoComplete.KeyboardProperty, Keyboard.Numeric);
            var scaffoldTemplate = new DataTemplate(() =>
            {
                var stackLayout = new StackLayout();
                var label = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(9.0)
                };
                label.FontSize = Device.GetNamedSize(NamedSize.Large, label.GetType());
                label.SetBinding(Label.TextProperty, "Label");
                stackLayout.Children.Add(label);
                return stackLayout;
            });
            scaffoldPicker.SetValue(RadAutoComplete.SuggestionItemTemplateProperty, scaffoldTemplate);
            var scaffoldChangedBehavior = new EventToCommandBehavior();
            scaffoldChangedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectedItemChanged");
            scaffoldChangedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "UnfocusedScaffoldCommand", BindingMode.OneWay);
            scaffoldPicker.Behaviors.Add(scaffoldChangedBehavior);
            scaffoldLayout.Children.Add(scaffoldPicker);

            var barcodeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(6.0, 4.0, 4.0, 4.0),
                VerticalOptions = LayoutOptions.Start,
                Margin = DeviceInfo.Platform == DevicePlatform.Android ? new Thickness(0.0, 5.0, 0.0, 0.0) : default
            };
            barcodeLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled", source: scaffoldPicker));
            var barcodeTap = new TapGestureRecognizer();
            barcodeTap.SetBinding(TapGestureRecognizer.CommandProperty, "BarcodeScanCommand");
            barcodeLayout.GestureRecognizers.Add(barcodeTap);

            var barcodeScanButton = new FontAwesomeLabel
            {
                AutomationId = "BarcodeScanButton",
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            barcodeScanButton.FontSize = Device.GetNamedSize(NamedSize.Large, barcodeScanButton.GetType());
            barcodeScanButton.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, ZalreTia.ViewModel.Common.Icon.FA_barcode);
            barcodeScanButton.TextColor = (Color)Application.Current.Resources["gray"];
            barcodeScanButton.SetBinding(FontAwesomeLabel.CommandProperty, "BarcodeScanCommand");
            barcodeLayout.Children.Add(barcodeScanButton);
            scaffoldLayout.Children.Add(barcodeLayout);
            inputGrid.Children.Add(scaffoldLayout);

            var scaffoldDescriptionLabel = new Label
            {
                AutomationId = "SelectedScaffoldDescription",
                Margin = new Thickness(0.0, 3.0, 0.0, 3.0),
                FontAttributes = FontAttributes.Italic
            };
            Grid.SetColumn(scaffoldDescriptionLabel, 1);
            Grid.SetRow(scaffoldDescriptionLabel, 2);
            scaffoldDescriptionLabel.SetBinding(Label.TextProperty, "SelectedScaffoldDescription");
            scaffoldDescriptionLabel.SetBinding(VisualElement.IsVisibleProperty, "SelectedScaffoldDescriptionIsVisible");
            inputGrid.Children.Add(scaffoldDescriptionLabel);

            var projectLabel = new Label
            {
                Margin = new Thickness(0.0, 3.0, 0.0, 3.0),
                VerticalOptions = LayoutOptions.Center
            };
            projectLabel.SetBinding(Label.TextProperty, TextBinding("InspectionTaskPage_Project"));
            Grid.SetRow(projectLabel, 3);
            Grid.SetColumn(projectLabel, 0);
            inputGrid.Children.Add(projectLabel);

            projectPicker.AutomationId = "ProjectPicker";
            Grid.SetRow(projectPicker, 3);
            Grid.SetColumn(projectPicker, 1);
            projectPicker.Margin = new Thickness(0.0, 3.0, 0.0, 3.0);
            projectPicker.SetBinding(VisualElement.IsEnabledProperty, "ProjectIsEnabled", BindingMode.OneWay);
            projectPicker.SetBinding(CustomRadComboBox.IsMandatoryProperty, "ProjectIsMandatory", BindingMode.OneWay);
            projectPicker.SetBinding(RadComboBox.ItemsSourceProperty, "ProjectList");
            projectPicker.SetValue(RadComboBox.DisplayMemberPathProperty, "Label");
            projectPicker.SetBinding(RadComboBox.SelectedItemProperty, "SelectedProject", BindingMode.TwoWay);
            var projectChangedBehavior = new EventToCommandBehavior();
            projectChangedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            projectChangedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "UnfocusedProjectCommand", BindingMode.OneWay);
            projectPicker.Behaviors.Add(projectChangedBehavior);
            inputGrid.Children.Add(projectPicker);

            var areaLabel = new Label
            {
                Margin = new Thickness(0.0, 3.0, 0.0, 3.0),
                VerticalOptions = LayoutOptions.Center
            };
            areaLabel.SetBinding(Label.TextProperty, TextBinding("InspectionTaskPage_Area"));
            Grid.SetRow(areaLabel, 4);
            Grid.SetColumn(areaLabel, 0);
            inputGrid.Children.Add(areaLabel);

            areaPicker.AutomationId = "AreaPicker";
            Grid.SetRow(areaPicker, 4);
            Grid.SetColumn(areaPicker, 1);
            areaPicker.Margin = new Thickness(0.0, 3.0, 0.0, 3.0);
            areaPicker.SetBinding(VisualElement.IsEnabledProperty, "AreaIsEnabled", BindingMode.OneWay);
            areaPicker.SetBinding(CustomRadComboBox.IsMandatoryProperty, "AreaIsMandatory", BindingMode.OneWay);
            areaPicker.SetBinding(RadComboBox.ItemsSourceProperty, "AreaList");
            areaPicker.SetValue(RadComboBox.DisplayMemberPathProperty, "Label");
            areaPicker.SetBinding(RadComboBox.SelectedItemProperty, "SelectedArea", BindingMode.TwoWay);
            var areaChangedBehavior = new EventToCommandBehavior();
            areaChangedBehavior.SetValue(EventToCommandBehavior.EventNameProperty, "SelectionChanged");
            areaChangedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "UnfocusedAreaCommand", BindingMode.OneWay);
            areaPicker.Behaviors.Add(areaChangedBehavior);
            inputGrid.Children.Add(areaPicker);

            var plannedDateLabel = new Label
            {
                Margin = new Thickness(0.0, 3.0, 0.0, 3.0),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(plannedDateLabel, 0);
            Grid.SetRow(plannedDateLabel, 5);
            plannedDateLabel.SetBinding(Label.TextProperty, TextBinding("InspectionTaskPage_PlannedDate"));
            inputGrid.Children.Add(plannedDateLabel);

            var plannedDatePicker = new CustomRadDatePicker
            {
                AutomationId = "PlannedInspectionDatePicker",
                Margin = new Thickness(0.0, 3.0, 0.0, 3.0)
            };
            Grid.SetColumn(plannedDatePicker, 1);
            Grid.SetRow(plannedDatePicker, 5);
            plannedDatePicker.SetBinding(VisualElement.HeightRequestProperty, new Binding("Height", source: projectPicker));
            plannedDatePicker.SetBinding(RadDatePicker.DateProperty, "PlannedInspectionDate");
            plannedDatePicker.SetBinding(RadDatePicker.MinimumDateProperty, "MinimumDate");
            plannedDatePicker.SetBinding(VisualElement.IsEnabledProperty, "PlannedInspectionDateIsEnabled");
            plannedDatePicker.SetBinding(CustomRadDatePicker.IsMandatoryProperty, "PlannedInspectionDateIsMandatory");
            var popupSettings = new PickerPopupSettings();
            popupSettings.SetBinding(PickerPopupSettings.AcceptCommandProperty, "UnfocusedPlannedInspectionDateCommand", BindingMode.OneWay);
            plannedDatePicker.SetValue(RadPickerBase.PopupSettingsProperty, popupSettings);
            inputGrid.Children.Add(plannedDatePicker);

            var descriptionLabel = new Label
            {
                Margin = new Thickness(0.0, 3.0, 0.0, 3.0)
            };
            Grid.SetColumn(descriptionLabel, 0);
            Grid.SetRow(descriptionLabel, 6);
            Grid.SetColumnSpan(descriptionLabel, 2);
            descriptionLabel.SetBinding(Label.TextProperty, TextBinding("InspectionTaskPage_Description"));
            inputGrid.Children.Add(descriptionLabel);

            descriptionEntry.SetBinding(Editor.TextProperty, "Description");
            descriptionEntry.SetBinding(VisualElement.IsEnabledProperty, "DescriptionIsEnabled");
            Grid.SetColumn(descriptionEntry, 0);
            Grid.SetRow(descriptionEntry, 7);
            Grid.SetColumnSpan(descriptionEntry, 2);
            descriptionEntry.Margin = new Thickness(0.0, 3.0, 0.0, 3.0);
            inputGrid.Children.Add(descriptionEntry);

            scrollGrid.Children.Add(inputGrid);
            mainScrollView.Content = scrollGrid;
            rootGrid.Children.Add(mainScrollView);

            var tabSwitcher = new TabSwitcher
            {
                AutomationId = "InspectionTabComponent",
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(tabSwitcher, 1);
            tabSwitcher.SetBinding(TabSwitcher.TabsProperty, "InspectionTabComponent.Tabs");
            tabSwitcher.SetBinding(VisualElement.IsVisibleProperty, "InspectionTabComponent.TabsAreVisible");
            tabSwitcher.SetValue(TabSwitcher.SelectedTabProperty, 0);
            rootGrid.Children.Add(tabSwitcher);

            Content = rootGrid;
        }

        /// <summary>
        /// Builds an item template: a warehouse icon beside the item's Label, with its Description
        /// on a second, smaller gray line.
        /// </summary>
        DataTemplate LoadDataTemplate() => new DataTemplate(() =>
        {
            // This local grid shadows the grid field. Each call of the template factory makes a
            // fresh grid for one item.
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
            // Row 1, column 1 puts the description under the label, leaving the cell below the
            // icon empty.
            Grid.SetRow(description, 1);
            Grid.SetColumn(description, 1);
            description.SetBinding(Label.TextProperty,
                new Binding { Path = "Description" });
            // The description line shows only when the item's DescriptionIsVisible is true.
            description.SetBinding(Label.IsVisibleProperty,
                new Binding { Path = "DescriptionIsVisible" });

            grid.Children.Add(description);

            return grid;
        });
    }
}
