/*
 * Builds in code a page with a grouped, vertical collection view: one header per group carrying a
 * WorkPackageId, and one row per worker with times and a slider. A semi-transparent loading
 * overlay covers the list while IsLoadingData is true. The constructor runs InitializeComponent,
 * which registers List by name, fills the page resources and lays out the list and the overlay.
 * The header and item templates are built by delegates each time the collection view needs a view;
 * headers are built through the nested class but, which finds List by name and searches resources
 * up a fixed parent list. Page-level commands and flags are reached by binding "BindingContext.X"
 * with List as source, because inside a template the BindingContext is the group or worker item.
 */
namespace ZalreTia.Forms.Pages.LEM;

using System.Diagnostics.CodeAnalysis;
using Controls;
using Converters;
using Custom;
using System.Collections.Generic;
using global::Microsoft.Maui;
using global::Microsoft.Maui.Controls;
using global::Microsoft.Maui.Controls.Internals;
using global::Microsoft.Maui.Graphics;
using global::Microsoft.Maui.Layouts;
using ZalreTia.Forms.Behaviours;
using ZalreTia.ViewModel.Common;

public partial class WorkPackageTimeSheetPage : TelvavikPathContentPage
{
    /// <summary>
    /// Created and named "List" in InitializeComponent so the header loader can find it by name;
    /// template bindings use it as their source to reach the page view model through its
    /// BindingContext.
    /// </summary>
    private ExtendedCollectionView List;

    /// <summary>
    /// The base constructor takes the page view model first, then the whole visual tree is built.
    /// </summary>
    public WorkPackageTimeSheetPage(PageViewModel pageViewModel) : base(pageViewModel)
    {
        // Also assigns Resources and Content, which GetStaticResource and the templates depend on.
        InitializeComponent();
    }

    /// <summary>
    /// MemberNotNull lets nullable analysis treat List as assigned once this returns. An existing
    /// page name scope is reused, otherwise a new one is attached, and "List" is registered there
    /// for FindReference in but. The styles are added after the dictionary is assigned to
    /// Resources, but it is the same object, so later lookups of "displayLabelStyleDuration" still
    /// find them. Rect(1,1,1,1) with AbsoluteLayoutFlags.All makes List and the overlay fill the
    /// page. The overlay is added after List, so it is drawn on top. The footer's Thickness(0, 40)
    /// adds 40 units above and below an empty label.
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
    /// Checks the page's own Resources first, then the application's. For example,
    /// "cnvInverseBoolean" comes from the page, while "primary", "gray" and "TextConverter" are
    /// never added here and can only come from the application. Returns null when neither source
    /// has the key, so callers' casts give null instead of throwing, unlike FindResource in but.
    /// </summary>
    private object? GetStaticResource(string key)
    {
        if (Resources.TryGetValue(key, out var value))
        {
            return value;
        }
        // Application.Current is checked for null before its Resources are read.
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
        {
            return value;
        }
        return null;
    }

    /// <summary>
    /// Builds the work package header of each group; "List" is found in the page's name scope.
    /// </summary>
    private object LoadGroupHeaderTemplate()
    {
        // Resources are searched in List, then the page content, then the page itself. The page's
        // name scope, which holds "List", is the scope used to find references.
        var loader = new but
        {
            parentValues = new object[] { List, Content, this },
            _scope0 = NameScope.GetNameScope(this) as NameScope
        };
        // Runs each time the collection view asks for a header, so every group header gets its own
        // new view tree and name scope.
        return loader.LoadDataTemplate();
    }

    /// <summary>
    /// Builds one worker row: name (tap opens the worker's hours), a warning when the hours are
    /// not valid (tap explains why), the standard time, pickers for time from/to, standard, over
    /// and double time, and the standard time slider. Page-level values are read through List's
    /// BindingContext.
    /// </summary>
    private object LoadItemTemplate()
    {
        // One converter instance serves both the warning icon and the picker grid below. It
        // negates the worker's IsValid and the page's HoursAreNotEditable.
        var inverseBooleanConverter = (IValueConverter)GetStaticResource("cnvInverseBoolean");

        // Row 0 holds the name line, row 1 the five pickers and row 2 the slider. In row 0 the
        // Star column 1 gets whatever width the Auto columns for the icon, warning and standard
        // time leave, so a long name is cut at its tail instead of pushing them aside.
        var grid = new Grid
        {
            AutomationId = "WorkerListItem",
            Padding = new Thickness(0, 5),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        // The command is the page view model's WorkerHoursCommand, read through List because this
        // row's BindingContext is the worker item. The "." parameter binding passes that worker
        // item itself.
        var workerHoursTap = new TapGestureRecognizer();
        workerHoursTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.WorkerHoursCommand", BindingMode.OneWay, source: List));
        workerHoursTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

        // No Grid.SetColumn call, so the icon stays in column 0 of row 0.
        var userIcon = new FontAwesomeLabel
        {
            FontSize = 13d,
            Margin = new Thickness(10d, 0d),
            VerticalTextAlignment = TextAlignment.Center,
            TextColor = (Color)GetStaticResource("lightGrey")!
        };
        userIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_user_circle);
        grid.Children.Add(userIcon);

        var nameLabel = new Label
        {
            AutomationId = "WorkerName",
            VerticalOptions = LayoutOptions.Center,
            LineBreakMode = LineBreakMode.TailTruncation
        };
        Grid.SetColumn(nameLabel, 1);
        nameLabel.SetBinding(Label.TextProperty, new Binding("FullName", BindingMode.OneWay));
        nameLabel.GestureRecognizers.Add(workerHoursTap);
        grid.Children.Add(nameLabel);

        // Sits in column 2. The IsValid binding below shows it only when the worker is not valid.
        // Tapping it runs WorkerValidationCommand with the worker item as parameter.
        var warningIcon = new FontAwesomeLabel
        {
            AutomationId = "WorkerValidationButton",
            FontSize = 20d,
            Margin = new Thickness(10d, 0d),
            VerticalTextAlignment = TextAlignment.Center,
            TextColor = Colors.Gold
        };
        Grid.SetColumn(warningIcon, 2);
        warningIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_exclamation_circle);
        warningIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsValid", BindingMode.OneWay, inverseBooleanConverter));
        warningIcon.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.WorkerValidationCommand", BindingMode.OneWay, source: List));
        warningIcon.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
        grid.Children.Add(warningIcon);

        // Shows StandardTime through TimeConverter. The column-2 picker and the slider bind the
        // same property two-way, so all three show one value.
        var standardTime = new Label
        {
            AutomationId = "WorkerStandardTime",
            Style = (Style)GetStaticResource("displayLabelStyleDuration"),
            Margin = new Thickness(0d, 0d, 15d, 0d)
        };
        Grid.SetColumn(standardTime, 3);
        standardTime.SetBinding(Label.TextProperty, new Binding("StandardTime", converter: (IValueConverter)GetStaticResource("TimeConverter")));
        grid.Children.Add(standardTime);

        // Five equal Star columns split the width evenly. For example, a 400-unit row minus 10
        // units of margin on each side leaves 380, or 76 units per picker.
        var pickers = new Grid
        {
            Margin = new Thickness(10d, 0d),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(pickers, 1);
        Grid.SetColumnSpan(pickers, 4);
        // The whole picker grid is enabled only while the page-level HoursAreNotEditable is false.
        pickers.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.HoursAreNotEditable", BindingMode.OneWay, inverseBooleanConverter, source: List));
        // Column order is time from, time to, standard, over and double time. Each picker's OK
        // runs the page command named here.
        pickers.Children.Add(CreateTimePicker("WorkerTimeFrom", "TimeFrom", "TimeFromUpdatedCommand", 0));
        pickers.Children.Add(CreateTimePicker("WorkerTimeTo", "TimeTo", "TimeToUpdatedCommand", 1));
        pickers.Children.Add(CreateTimePicker("WorkerStandardTimePicker", "StandardTime", "StandardTimePickerOkCommand", 2));
        pickers.Children.Add(CreateTimePicker("WorkerOverTime", "OverTime", "OverTimeUpdatedCommand", 3));
        pickers.Children.Add(CreateTimePicker("WorkerDoubleTime", "DoubleTime", "DoubleTimeUpdatedCommand", 4));
        grid.Children.Add(pickers);

        // The two-way StandardTime binding writes every slider move straight into the worker item.
        // The page command runs only when a drag ends, through the DragCompleted behavior below.
        var slider = new TimeSlider
        {
            AutomationId = "WorkerHourSlider",
            Margin = new Thickness(10d, 0d)
        };
        Grid.SetRow(slider, 2);
        Grid.SetColumnSpan(slider, 4);
        slider.SetBinding(TimeSlider.TimeProperty, new Binding("StandardTime", BindingMode.TwoWay));
        // Hidden unless the page-level SliderIsVisibleAndPageEditable is true.
        slider.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.SliderIsVisibleAndPageEditable", BindingMode.OneWay, source: List));
        var dragCompleted = new EventToCommandBehavior { EventName = nameof(Slider.DragCompleted) };
        dragCompleted.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("BindingContext.HourSliderDragCompletedCommand", BindingMode.OneWay, source: List));
        slider.Behaviors.Add(dragCompleted);
        grid.Children.Add(slider);

        return grid;
    }

    /// <summary>
    /// A time picker on one of the worker's times; OK in its popup runs the page command that
    /// saves that time.
    /// </summary>
    private CustomRadTimePicker CreateTimePicker(string automationId, string timePath, string acceptCommandName, int column)
    {
        var picker = new CustomRadTimePicker { AutomationId = automationId };
        Grid.SetColumn(picker, column);
        // Two-way, so a picked time is written back to the worker's property at timePath, which is
        // TimeFrom, TimeTo, StandardTime, OverTime or DoubleTime.
        picker.SetBinding(RadTimePicker.TimeProperty, new Binding(timePath, BindingMode.TwoWay));
        var popupSettings = new PickerPopupSettings();
        // The path is built from the command name: "TimeToUpdatedCommand" becomes
        // "BindingContext.TimeToUpdatedCommand". It is read from List, so it reaches the page view
        // model rather than the worker item.
        popupSettings.SetBinding(PickerPopupSettings.AcceptCommandProperty, new Binding("BindingContext." + acceptCommandName, BindingMode.OneWay, source: List));
        picker.PopupSettings = popupSettings;
        return picker;
    }

    private sealed partial class but {
        /// <summary>
        /// Searched in order by FindResource. LoadGroupHeaderTemplate sets it to List, the page
        /// content and the page.
        /// </summary>
        internal object[] parentValues;

        // The page's name scope (it holds "List"); no other name scope encloses the header
        // template here, so _scope70, _scope61 and _scope60 stay null and are skipped.
        internal NameScope _scope0;
        internal NameScope _scope60;
        internal NameScope _scope61;
        internal NameScope _scope70;

        /// <summary>
        /// Column 0 of the header holds the slider lock controls, column 1 the group label and
        /// total, and column 2 the work package hours button. Bindings without a source read the
        /// group object. Those with source: list read the page view model.
        /// </summary>
        internal object LoadDataTemplate() {
            // Resolved before anything is built, because every page-level binding below uses it as
            // source. A missing "List" makes FindReference throw and stops the header build.
            object list = FindReference("List");

            Grid headerGrid = new Grid();
            Grid workerIconGrid = new Grid();
            // Each header gets its own name scope, so headerGrid and workerIconGrid can be
            // registered again for every group without clashing with earlier headers.
            Microsoft.Maui.Controls.Internals.NameScope templateScope = new Microsoft.Maui.Controls.Internals.NameScope();
            Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(headerGrid, templateScope);
            ((Microsoft.Maui.Controls.Internals.INameScope)templateScope).RegisterName("headerGrid", headerGrid);
            // StyleId takes the registered name only when no StyleId was set.
            if (headerGrid.StyleId == null) {
                headerGrid.StyleId = "headerGrid";
            }
            ((Microsoft.Maui.Controls.Internals.INameScope)templateScope).RegisterName("workerIconGrid", workerIconGrid);
            if (workerIconGrid.StyleId == null) {
                workerIconGrid.StyleId = "workerIconGrid";
            }

            headerGrid.AutomationId = "ListViewItem";
            headerGrid.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto));
            headerGrid.MinimumHeightRequest = 60d;
            headerGrid.BackgroundColor = (Microsoft.Maui.Graphics.Color)FindResource("lighterGray");
            // Reads the group's own HoursAreNotEditable. Unlike this binding, lockGrid and the
            // placeholder below read the page-level flag through list.
            headerGrid.SetBinding(VisualElement.IsEnabledProperty,
                new Binding("HoursAreNotEditable", BindingMode.OneWay, (IValueConverter)FindResource("cnvInverseBoolean")));

            // Column 0: slider lock / unlock icons
            AnimatedStackLayout lockLayout = new AnimatedStackLayout();
            Grid.SetColumn(lockLayout, 0);
            lockLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            // The lock area collapses while the group's IsFullToolbarVisible is true.
            lockLayout.SetBinding(AnimatedStackLayout.IsCollapsedProperty,
                new Binding("IsFullToolbarVisible", BindingMode.OneWay));

            // Holds the drag, unlock and lock icons stacked in one cell. The 0.2-opacity drag icon
            // stays behind whichever of the other two is visible.
            Grid lockGrid = new Grid();
            lockGrid.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.HoursAreNotEditable", BindingMode.OneWay, (IValueConverter)FindResource("cnvInverseBoolean"), source: list));

            FontAwesomeLabel dragIcon = new FontAwesomeLabel {
                FontSize = 34d,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15d, 0d, 10d, 0d),
                Opacity = 0.2d
            };
            dragIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, ZalreTia.ViewModel.Common.Icon.FA_align_justify);
            dragIcon.TextColor = (Microsoft.Maui.Graphics.Color)FindResource("gray");
            lockGrid.Children.Add(dragIcon);

            FontAwesomeLabel unlockIcon = new FontAwesomeLabel {
                FontSize = 16d,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15d, 0d, 10d, 0d)
            };
            unlockIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, ZalreTia.ViewModel.Common.Icon.FA_unlock);
            unlockIcon.TextColor = (Microsoft.Maui.Graphics.Color)FindResource("primary");
            unlockIcon.SetBinding(VisualElement.IsEnabledProperty,
                new Binding("HoursAreNotEditable", BindingMode.OneWay, (IValueConverter)FindResource("cnvInverseBoolean")));
            unlockIcon.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("AreSlidersDisconnected", BindingMode.OneWay));
            unlockIcon.SetBinding(FontAwesomeLabel.CommandProperty,
                new Binding("BindingContext.ConnectSlidersCommand", BindingMode.OneWay, source: list));
            unlockIcon.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("WorkPackageId"));
            lockGrid.Children.Add(unlockIcon);

            FontAwesomeLabel lockIcon = new FontAwesomeLabel {
                FontSize = 16d,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(15d, 0d, 10d, 0d)
            };
            lockIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, ZalreTia.ViewModel.Common.Icon.FA_lock);
            lockIcon.SetBinding(VisualElement.IsEnabledProperty,
                new Binding("HoursAreNotEditable", BindingMode.OneWay, (IValueConverter)FindResource("cnvInverseBoolean")));
            lockIcon.TextColor = (Microsoft.Maui.Graphics.Color)FindResource("primary");
            // Only one of unlock and lock is visible at a time: unlock when the group's
            // AreSlidersDisconnected is true, lock when it is false. Both run the same
            // ConnectSlidersCommand with the group's WorkPackageId, so the view model decides what
            // a tap does.
            lockIcon.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("AreSlidersDisconnected", BindingMode.OneWay, (IValueConverter)FindResource("cnvInverseBoolean")));
            lockIcon.SetBinding(FontAwesomeLabel.CommandProperty,
                new Binding("BindingContext.ConnectSlidersCommand", BindingMode.OneWay, source: list));
            lockIcon.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("WorkPackageId"));
            lockGrid.Children.Add(lockIcon);
            lockLayout.Children.Add(lockGrid);

            // Takes 55 by 55 units only while the page's HoursAreNotEditable is true, which is
            // exactly when lockGrid is hidden, so column 0 keeps a width in both states.
            StackLayout placeholder = new StackLayout {
                HeightRequest = 55d,
                WidthRequest = 55d
            };
            placeholder.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.HoursAreNotEditable", BindingMode.OneWay, source: list));
            lockLayout.Children.Add(placeholder);
            headerGrid.Children.Add(lockLayout);

            // Column 1: label and total hours
            AnimatedStackLayout labelLayout = new AnimatedStackLayout {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(0d, 9d, 9d, 9d)
            };
            Grid.SetColumn(labelLayout, 1);
            labelLayout.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
            labelLayout.SetBinding(AnimatedStackLayout.IsCollapsedProperty,
                new Binding("IsFullToolbarVisible", BindingMode.OneWay));
            // Shown only while the group's IsFullToolbarVisible is false.
            labelLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsFullToolbarVisible", BindingMode.OneWay, (IValueConverter)FindResource("cnvInverseBoolean")));

            // The tap is attached to the whole label layout, so tapping either the label or the
            // total runs EditCommand with the group's WorkPackageId.
            TapGestureRecognizer editTap = new TapGestureRecognizer {
                AutomationId = "EditWkpgButton"
            };
            editTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.EditCommand", BindingMode.OneWay, source: list));
            editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("WorkPackageId"));
            labelLayout.GestureRecognizers.Add(editTap);

            Label labelToDisplay = new Label {
                AutomationId = "LabelToDisplayLabel",
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            labelToDisplay.SetBinding(Label.TextProperty, new Binding("LabelToDisplay"));
            labelLayout.Children.Add(labelToDisplay);

            StackLayout totalLayout = new StackLayout {
                Orientation = StackOrientation.Horizontal
            };

            Label totalCaption = new Label();
            // The caption comes from the page's Texts through TextConverter, chosen by the group
            // and key in the converter parameter. TextConverter is not in any of the parents'
            // resources, so FindResource takes it from the application.
            totalCaption.SetBinding(Label.TextProperty,
                new Binding("BindingContext.Texts", BindingMode.Default, (IValueConverter)FindResource("TextConverter"),
                    "group:Mobile_TimeRecording;key:WorkPackagesPage_Total", source: list));
            totalCaption.TextColor = (Microsoft.Maui.Graphics.Color)FindResource("primary");
            totalCaption.FontAttributes = FontAttributes.Bold;
            totalCaption.Margin = new Thickness(0d, 0d, 5d, 0d);
            totalCaption.LineBreakMode = LineBreakMode.NoWrap;
            totalLayout.Children.Add(totalCaption);

            Label totalHours = new Label {
                AutomationId = "TotalHours"
            };
            totalHours.SetBinding(Label.TextProperty,
                new Binding("TotalHours", BindingMode.Default, (IValueConverter)FindResource("TimeConverter")));
            totalHours.TextColor = (Microsoft.Maui.Graphics.Color)FindResource("primary");
            totalHours.FontAttributes = FontAttributes.Bold;
            totalHours.Margin = new Thickness(0d, 0d, 5d, 0d);
            totalHours.LineBreakMode = LineBreakMode.NoWrap;
            totalLayout.Children.Add(totalHours);
            labelLayout.Children.Add(totalLayout);
            headerGrid.Children.Add(labelLayout);

            // Column 2: worker hours buttons
            StackLayout hoursLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0d, 0d, 15d, 0d)
            };
            Grid.SetColumn(hoursLayout, 2);
            // A single Auto column makes the clock and both user glyphs share one cell, so they
            // overlap into one composite button.
            workerIconGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            FontAwesomeLabel clockIcon = new FontAwesomeLabel {
                AutomationId = "HoursWkpgButton",
                FontSize = 20d,
                Margin = new Thickness(10d),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            clockIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, ZalreTia.ViewModel.Common.Icon.FA_clock);
            clockIcon.TextColor = (Microsoft.Maui.Graphics.Color)FindResource("primary");
            // Each glyph gets the same bindings, so tapping any of the three runs
            // WorkPackageHoursCommand.
            BindWorkerHoursButton(clockIcon, list);
            workerIconGrid.Children.Add(clockIcon);

            // Translation moves the drawing without changing layout. This glyph is drawn 10 units
            // right and 12 down from the clock's spot, and the second one 18 right and 7 down.
            FontAwesomeLabel firstUserIcon = new FontAwesomeLabel {
                AutomationId = "HoursWkpgButton",
                FontSize = 10d,
                TranslationY = 12d,
                TranslationX = 10d,
                Margin = new Thickness(10d),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            firstUserIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, ZalreTia.ViewModel.Common.Icon.FA_user);
            firstUserIcon.TextColor = (Microsoft.Maui.Graphics.Color)FindResource("primary");
            BindWorkerHoursButton(firstUserIcon, list);
            workerIconGrid.Children.Add(firstUserIcon);

            FontAwesomeLabel secondUserIcon = new FontAwesomeLabel {
                AutomationId = "HoursWkpgButton",
                FontSize = 10d,
                TranslationX = 18d,
                TranslationY = 7d,
                Margin = new Thickness(10d),
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center
            };
            secondUserIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, ZalreTia.ViewModel.Common.Icon.FA_user);
            secondUserIcon.TextColor = (Microsoft.Maui.Graphics.Color)FindResource("primary");
            BindWorkerHoursButton(secondUserIcon, list);
            workerIconGrid.Children.Add(secondUserIcon);

            hoursLayout.Children.Add(workerIconGrid);
            headerGrid.Children.Add(hoursLayout);
            return headerGrid;
        }

        /// <summary>
        /// Shows the icon only while the page's SliderIsVisibleAndPageEditable is true, and passes
        /// the group's WorkPackageId to the page command.
        /// </summary>
        private static void BindWorkerHoursButton(FontAwesomeLabel icon, object list) {
            icon.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.SliderIsVisibleAndPageEditable", BindingMode.OneWay, source: list));
            icon.SetBinding(FontAwesomeLabel.CommandProperty,
                new Binding("BindingContext.WorkPackageHoursCommand", BindingMode.OneWay, source: list));
            icon.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("WorkPackageId"));
        }

        /// <summary>
        /// Walks parentValues in order and returns the first match, then falls back to
        /// Application.Current. Unlike the page's GetStaticResource, it throws KeyNotFoundException
        /// when no source has the key, so a missing resource stops the header build instead of
        /// leaving a null.
        /// </summary>
        private object FindResource(string key) {
            foreach (object parent in parentValues) {
                if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value)) {
                    return value;
                }
                if (parent is Application application && application.Resources != null && application.Resources.TryGetValue(key, out object applicationValue)) {
                    return applicationValue;
                }
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object currentValue)) {
                return currentValue;
            }
            throw new KeyNotFoundException($"Static resource '{key}' not found.");
        }

        /// <summary>
        /// Returns the first element that a non-null scope finds by that name, checking the scopes
        /// in the fixed order given. Throws KeyNotFoundException when no scope has the name.
        /// </summary>
        private object FindReference(string name) {
            foreach (Microsoft.Maui.Controls.Internals.NameScope scope in new[] { _scope70, _scope61, _scope60, _scope0 }) {
                if (scope == null) {
                    continue;
                }
                object element = ((Microsoft.Maui.Controls.Internals.INameScope)scope).FindByName(name);
                if (element != null) {
                    return element;
                }
            }
            throw new KeyNotFoundException($"Element '{name}' not found.");
        }
    }
}
