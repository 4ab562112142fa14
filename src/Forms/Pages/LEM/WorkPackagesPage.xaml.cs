#pragma warning disable
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui;
using ZalreTia.Forms.Controls;
using ZalreTia.ViewModel.Common;
using Telerik.Maui.Controls;

#nullable enable
namespace ZalreTia.Forms.Pages.LEM
{
    public partial class WorkPackagesPage : Microsoft.Maui.Controls.ContentView
    {
        private global::ZalreTia.Forms.Controls.ExtendedCollectionView List;

        public WorkPackagesPage()
        {
            InitializeComponent();
        }

        [System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("List")]
        private void InitializeComponent()
        {
            var __resources0 = new Microsoft.Maui.Controls.ResourceDictionary();
            var __ExtendedCollectionView0 = new global::ZalreTia.Forms.Controls.ExtendedCollectionView();
            var @root = new Microsoft.Maui.Controls.AbsoluteLayout();

            object? FindStaticResource(string key)
            {
                if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
                    return value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            /*
            x:Name="List"
            */
            INameScope __nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, __nameScope);
            __nameScope.RegisterName("List", __ExtendedCollectionView0);
            if (__ExtendedCollectionView0.StyleId == null)
                __ExtendedCollectionView0.StyleId = "List";
            List = __ExtendedCollectionView0;

            this.Resources = __resources0;
            __resources0.Add("cnvFontSize", new global::ZalreTia.Forms.Converters.HeightToFontSizeConverter());
            __resources0.Add("cnvItalic", new global::ZalreTia.Forms.Converters.BooleanToItalicAttributeConverter());
            __resources0.Add("cnvTime", new global::ZalreTia.Forms.Converters.TimeConverter());
            __resources0.Add("TimeConverter", new global::ZalreTia.Forms.Converters.TimeConverter());
            __resources0.Add("cnvInverseBoolean", new global::ZalreTia.Forms.Converters.InverseBooleanConverter());
            __resources0.Add("WorkerIconVisibilityConverter", new global::ZalreTia.Forms.Converters.WorkerIconVisibilityConverter());
            __resources0.Add("IsFullHdConverter", new global::ZalreTia.Forms.Converters.IsFullHdConverter());
            var __style0 = new Microsoft.Maui.Controls.Style(typeof(Microsoft.Maui.Controls.Label))
            {
                Setters =
                {
                    new Setter() { Property = Microsoft.Maui.Controls.Label.TextColorProperty, Value = FindStaticResource("gray"), },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, Value = Colors.Transparent, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.LineBreakModeProperty, Value = Microsoft.Maui.LineBreakMode.NoWrap, },
                    new Setter() { Property = Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Value = LayoutOptions.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.View.VerticalOptionsProperty, Value = LayoutOptions.Center, },
                },
            };
            __resources0.Add("displayLabelStyleClock", (Microsoft.Maui.Controls.Style)__style0);
            var __style1 = new Microsoft.Maui.Controls.Style(typeof(Microsoft.Maui.Controls.Label))
            {
                Setters =
                {
                    new Setter() { Property = Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Value = LayoutOptions.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.TextColorProperty, Value = FindStaticResource("primary"), },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, Value = Colors.Transparent, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.LineBreakModeProperty, Value = Microsoft.Maui.LineBreakMode.NoWrap, },
                },
            };
            __resources0.Add("displayLabelStyleDuration", (Microsoft.Maui.Controls.Style)__style1);
            var __style2 = new Microsoft.Maui.Controls.Style(typeof(Microsoft.Maui.Controls.Label))
            {
                Setters =
                {
                    new Setter() { Property = Microsoft.Maui.Controls.Label.TextColorProperty, Value = Colors.LightGray, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Value = LayoutOptions.Center, },
                },
            };
            __resources0.Add("placeholderLabelStyle", (Microsoft.Maui.Controls.Style)__style2);
            var __style3 = new Microsoft.Maui.Controls.Style(typeof(Microsoft.Maui.Controls.Label))
            {
                Setters =
                {
                    new Setter() { Property = Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Value = LayoutOptions.Center, },
                },
            };
            __resources0.Add("spinnerHeaderStyle", (Microsoft.Maui.Controls.Style)__style3);
            /*
            AutomationId="WorkPackageListPage"
            */
            this.SetValue(Microsoft.Maui.Controls.Element.AutomationIdProperty, "WorkPackageListPage");
            this.Resources = __resources0;
            /*
            AutomationId="WorkPackagesList"
            AbsoluteLayout.LayoutBounds="1, 1, 1, 1"
            AbsoluteLayout.LayoutFlags="All"
            */
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.Element.AutomationIdProperty, "WorkPackagesList");
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(1.0, 1.0, 1.0, 1.0));
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.All);
            /*
            ItemsSource="{Binding Path=WorkPackagesPageViewModel.WorkPackageGroupList}"
            */
            __ExtendedCollectionView0.SetBinding(Microsoft.Maui.Controls.ItemsView.ItemsSourceProperty, new Microsoft.Maui.Controls.Binding("WorkPackagesPageViewModel.WorkPackageGroupList"));
            /*
            IsGrouped="True"
            */
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.GroupableItemsView.IsGroupedProperty, true);
            /*
            ItemsLayout="VerticalList"
            */
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.StructuredItemsView.ItemsLayoutProperty, new Microsoft.Maui.Controls.ItemsLayoutTypeConverter().ConvertFromInvariantString("VerticalList"));

            var __dataTemplate0 = new Microsoft.Maui.Controls.DataTemplate();
            var __groupHeaderTemplateLoader = new GroupHeaderTemplateLoader();
            __groupHeaderTemplateLoader.parentValues = new object[] { __dataTemplate0, __ExtendedCollectionView0, @root, this };
            __groupHeaderTemplateLoader.root = this;
            __dataTemplate0.LoadTemplate = new global::System.Func<object>(__groupHeaderTemplateLoader.LoadDataTemplate);
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.GroupableItemsView.GroupHeaderTemplateProperty, __dataTemplate0);

            var __dataTemplate1 = new Microsoft.Maui.Controls.DataTemplate();
            var __itemTemplateLoader = new bus();
            __itemTemplateLoader.parentValues = new object[] { __dataTemplate1, __ExtendedCollectionView0, @root, this };
            __itemTemplateLoader.root = this;
            __itemTemplateLoader._scope0 = __nameScope;
            __dataTemplate1.LoadTemplate = new global::System.Func<object>(__itemTemplateLoader.LoadDataTemplate);
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.ItemsView.ItemTemplateProperty, __dataTemplate1);

            var __Label6 = new Microsoft.Maui.Controls.Label();
            var __ContentView0 = new Microsoft.Maui.Controls.ContentView();
            var __StackLayout0 = new Microsoft.Maui.Controls.StackLayout();
            __ContentView0.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(0.0, 40.0));
            __ContentView0.SetValue(Microsoft.Maui.Controls.ContentView.ContentProperty, __Label6);
            __StackLayout0.Children.Add(__ContentView0);
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.StructuredItemsView.FooterProperty, __StackLayout0);

            @root.Children.Add(__ExtendedCollectionView0);
            /*
            AutomationId="AddWkpgButton"
            AbsoluteLayout.LayoutBounds="0.94, 0.96, -1, -1"
            AbsoluteLayout.LayoutFlags="XProportional, YProportional"
            Button.CornerRadius="30"
            HeightRequest="60" WidthRequest="60"
            FontSize="30"
            */
            var __FontAwesomeButton0 = new global::ZalreTia.Forms.Controls.FontAwesomeButton();
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.Element.AutomationIdProperty, "AddWkpgButton");
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.94, 0.96, -1.0, -1.0));
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.Button.TextProperty, ZalreTia.ViewModel.Common.Icon.FA_plus);
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.Button.CornerRadiusProperty, 30);
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 60.0);
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 60.0);
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.Button.FontSizeProperty, 30.0);
            __FontAwesomeButton0.TextColor = (Microsoft.Maui.Graphics.Color)FindStaticResource("white")!;
            __FontAwesomeButton0.BackgroundColor = (Microsoft.Maui.Graphics.Color)FindStaticResource("primary")!;
            __FontAwesomeButton0.SetBinding(Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new Microsoft.Maui.Controls.Binding()
            {
                Path = "IsReadOnly",
                Mode = Microsoft.Maui.Controls.BindingMode.OneWay,
                Converter = (Microsoft.Maui.Controls.IValueConverter?)FindStaticResource("cnvInverseBoolean"),
            });
            __FontAwesomeButton0.SetBinding(Microsoft.Maui.Controls.Button.CommandProperty, new Microsoft.Maui.Controls.Binding()
            {
                Path = "WorkPackagesPageViewModel.NewWorkPackageCommand",
                Mode = Microsoft.Maui.Controls.BindingMode.OneWay,
            });
            @root.Children.Add(__FontAwesomeButton0);
            this.Content = @root;
        }

        private DataTemplate CreateWorkPackageTemplate()
        {
            // The factory runs once per row, so each row builds its own tree. Inside it,
            // BindingContext is the row's item. Page-level values must therefore be reached
            // through List's BindingContext.
            return new DataTemplate(() =>
            {
                var headerGrid = new Grid
                {
                    StyleId = "headerGrid",
                    AutomationId = "ListViewItem",
                    MinimumHeightRequest = 60d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Auto)
                    },
                    BackgroundColor = (Color)FindStaticResource("lighterGray")
                };
                // Uses the item's own IsReadOnly. The delete and workers icons instead use the
                // page's IsReadOnly through List. Either one can hide or disable controls
                // independently.
                headerGrid.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsReadOnly", BindingMode.OneWay, InverseBooleanConverter()));

                headerGrid.Children.Add(CreateTitleLayout());
                headerGrid.Children.Add(CreateToolbar());
                headerGrid.Children.Add(CreateSyncBreakingsButton());

                return headerGrid;
            });
        }

        private View CreateTitleLayout()
        {
            var titleLayout = new AnimatedStackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0d, 9d, 9d, 9d)
            };
            // The title and the full toolbar swap places. When IsFullToolbarVisible is true, the
            // title collapses and hides. Line 118 binds the same flag inverted, so the extra icons
            // appear only while the title is gone.
            titleLayout.SetBinding(AnimatedStackLayout.IsCollapsedProperty, new Binding("IsFullToolbarVisible", BindingMode.OneWay));
            // Hiding is needed as well as collapsing, because a collapsed title could still take
            // taps meant for the edit gesture.
            titleLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFullToolbarVisible", BindingMode.OneWay, InverseBooleanConverter()));

            var editTap = new TapGestureRecognizer { AutomationId = "EditWkpgButton" };
            // The row's BindingContext is the item, not the page view model, so the command is
            // resolved through List. WorkPackageId is passed as the parameter so a single command
            // serves every row.
            editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.WorkPackagesPageViewModel.EditCommand", BindingMode.OneWay, source: List));
            editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("WorkPackageId"));
            titleLayout.GestureRecognizers.Add(editTap);

            var nameLabel = new Label
            {
                AutomationId = "LabelToDisplayLabel",
                Margin = new Thickness(15d, 0d, 0d, 0d),
                FontAttributes = FontAttributes.Bold,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("LabelToDisplay"));
            titleLayout.Children.Add(nameLabel);

            var totalLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(15d, 0d, 0d, 0d)
            };

            var totalCaption = new Label
            {
                TextColor = (Color)FindStaticResource("primary"),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0d, 0d, 5d, 0d),
                LineBreakMode = LineBreakMode.NoWrap
            };
            // TextConverter reads the group and key from the parameter string and looks up the
            // localized "Total" caption. Texts comes from the page context, not from the item.
            totalCaption.SetBinding(Label.TextProperty, new Binding(
                "BindingContext.Texts",
                converter: FindStaticResource("TextConverter") as IValueConverter,
                converterParameter: "group:Mobile_TimeRecording;key:WorkPackagesPage_Total",
                source: List));
            totalLayout.Children.Add(totalCaption);

            var totalHours = new Label
            {
                AutomationId = "TotalHours",
                TextColor = (Color)FindStaticResource("primary"),
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0d, 0d, 5d, 0d),
                LineBreakMode = LineBreakMode.NoWrap
            };
            // TimeConverter formats the item's TotalHours for display.
            totalHours.SetBinding(Label.TextProperty, new Binding("TotalHours", converter: FindStaticResource("TimeConverter") as IValueConverter));
            totalLayout.Children.Add(totalHours);

            titleLayout.Children.Add(totalLayout);
            return titleLayout;
        }

        private View CreateToolbar()
        {
            var toolbar = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0d, 0d, 15d, 0d)
            };
            // The title stays in the default column 0, which is star-sized and takes the leftover
            // width. The toolbar and the sync icon take auto-sized columns 1 and 2.
            Grid.SetColumn(toolbar, 1);

            var fullToolbar = new AnimatedStackLayout { Orientation = StackOrientation.Horizontal };
            fullToolbar.SetBinding(AnimatedStackLayout.IsCollapsedProperty, new Binding("IsFullToolbarVisible", BindingMode.OneWay, InverseBooleanConverter()));

            var removeButton = CreateToolbarIcon("RemoveWkpgButton", Icon.FA_trash_alt, 20d, "primary", "DeleteCommand");
            // Delete is hidden whenever the page, not just this item, is read-only.
            removeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsReadOnly", BindingMode.OneWay, InverseBooleanConverter(), source: List));
            fullToolbar.Children.Add(removeButton);

            // The truck and the small plus share one grid cell and overlap. The translations nudge
            // the plus up and to the right of the truck, giving a combined "add delivery" icon.
            // Both trigger AddDeliveryCommand, so tapping either part does the same thing.
            var deliveryIcons = new Grid { StyleId = "DeliveryIcons", AutomationId = "DeliveryIcons" };
            var deliveryButton = CreateToolbarIcon("DeliveryButton", Icon.FA_truck_container, 20d, "gray", "AddDeliveryCommand");
            deliveryButton.TranslationX = -3d;
            deliveryButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDeliveryVisible"));
            deliveryIcons.Children.Add(deliveryButton);
            var deliveryPlusButton = CreateToolbarIcon("DeliveryPlusButton", Icon.FA_plus, 10d, "gray", "AddDeliveryCommand");
            deliveryPlusButton.TranslationX = 15d;
            deliveryPlusButton.TranslationY = -5d;
            deliveryPlusButton.VerticalOptions = LayoutOptions.Center;
            deliveryPlusButton.HorizontalOptions = LayoutOptions.Center;
            deliveryPlusButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNewDeliveryVisible"));
            deliveryIcons.Children.Add(deliveryPlusButton);
            fullToolbar.Children.Add(deliveryIcons);

            var returnIcons = new Grid { StyleId = "ReturnIcons", AutomationId = "ReturnIcons" };
            var returnButton = CreateToolbarIcon("ReturnButton", Icon.FA_truck_container, 20d, "gray", "AddReturnCommand");
            // The mirrored truck marks a return rather than a delivery. The plus is mirrored too,
            // and shifted left with a negative X (-17), so it sits on the truck's front corner
            // like the delivery plus.
            returnButton.RotationY = 180d;
            returnButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReturnVisible"));
            returnIcons.Children.Add(returnButton);
            var returnPlusButton = CreateToolbarIcon("ReturnPlusButton", Icon.FA_plus, 10d, "gray", "AddReturnCommand");
            returnPlusButton.TranslationY = -5d;
            returnPlusButton.TranslationX = -17d;
            returnPlusButton.VerticalOptions = LayoutOptions.Center;
            returnPlusButton.HorizontalOptions = LayoutOptions.Center;
            returnPlusButton.RotationY = 180d;
            returnPlusButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNewReturnVisible"));
            returnIcons.Children.Add(returnPlusButton);
            fullToolbar.Children.Add(returnIcons);

            var pieceWorkButton = CreateToolbarIcon("WkpgPieceWorkButton", Icon.FA_piece_work, 20d, "gray", "PieceWorkCommand");
            pieceWorkButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPieceworkEnabled"));
            fullToolbar.Children.Add(pieceWorkButton);

            var picturesButton = CreateToolbarIcon("WkpgPicturesButton", Icon.FA_camera_alt, 20d, "gray", "AddPicturesCommand");
            picturesButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsMobilePictureManagementOn"));
            fullToolbar.Children.Add(picturesButton);

            toolbar.Children.Add(fullToolbar);

            var workersButton = CreateToolbarIcon("WkpgWorkersManagementButton", Icon.FA_users, 20d, "gray", "AddWorkersCommand");
            workersButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsReadOnly", BindingMode.OneWay, InverseBooleanConverter(), source: List));
            toolbar.Children.Add(workersButton);

            // Without an automation id, this icon keeps the label's default AutomationId. The
            // wider left margin (15) separates the timesheet icon from the action icons.
            var timeSheetButton = CreateToolbarIcon(null, Icon.FA_clock, 20d, "gray", "OpenTimeSheet");
            timeSheetButton.Margin = new Thickness(15d, 0d, 10d, 0d);
            toolbar.Children.Add(timeSheetButton);

            var ellipsisButton = CreateToolbarIcon("EllipsisButton", Icon.FA_ellipsis_h, 20d, "gray", "FullToolbarCommand");
            toolbar.Children.Add(ellipsisButton);

            return toolbar;
        }

        private View CreateSyncBreakingsButton()
        {
            // colorKey is null so no resource colour is applied. Gold is set directly below
            // instead.
            var syncButton = CreateToolbarIcon("SyncBreakingsButton", Icon.FA_exclamation_circle, 25d, null, "SyncBreakingsCommand");
            Grid.SetColumn(syncButton, 2);
            syncButton.HeightRequest = 45d;
            syncButton.WidthRequest = 45d;
            syncButton.Margin = new Thickness(0d, 0d, 15d, 0d);
            syncButton.HorizontalOptions = LayoutOptions.End;
            syncButton.VerticalOptions = LayoutOptions.Center;
            syncButton.TextColor = Colors.Gold;
            // The warning icon shows only while the item is not prepared to sync.
            syncButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPreparedToSync", BindingMode.OneWay, InverseBooleanConverter()));
            return syncButton;
        }

        /// <summary>
        /// Applies the shared look for toolbar icons: 10 margin on all sides, centred glyph. A null
        /// automationId or colorKey leaves that property untouched.
        /// </summary>
        private FontAwesomeLabel CreateToolbarIcon(string automationId, string icon, double fontSize, string colorKey, string commandName)
        {
            var label = new FontAwesomeLabel();
            if (automationId != null)
            {
                label.AutomationId = automationId;
            }
            label.FontSize = fontSize;
            label.Margin = new Thickness(10d);
            label.VerticalTextAlignment = TextAlignment.Center;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, icon);
            if (colorKey != null)
            {
                label.TextColor = (Color)FindStaticResource(colorKey);
            }
            // The path is built from commandName. That name must match a command property on
            // WorkPackagesPageViewModel. An unmatched path fails the binding without an exception,
            // leaving the icon with no command.
            label.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.WorkPackagesPageViewModel." + commandName, BindingMode.OneWay, source: List));
            label.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("WorkPackageId"));
            return label;
        }

        /// <summary>
        /// Looked up on each call, so every binding gets whatever instance the resource
        /// dictionaries hold under that key.
        /// </summary>
        private IValueConverter InverseBooleanConverter()
        {
            return FindStaticResource("cnvInverseBoolean") as IValueConverter;
        }

        /// <summary>
        /// The view's own resources are searched first, then the application's. A key missing from
        /// both returns null. Casts with "as" then give a null converter, and the binding passes
        /// values through unconverted.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Builds the work package header of each group from CreateWorkPackageTemplate.
        /// </summary>
        private sealed class GroupHeaderTemplateLoader
        {
            internal object[] parentValues;
            internal WorkPackagesPage root;

            internal object LoadDataTemplate()
            {
                return root.CreateWorkPackageTemplate().CreateContent();
            }
        }

        /// <summary>
        /// Builds the worker rows of each group.
        /// </summary>
        private sealed partial class bus
        {
            internal object[] parentValues;
            internal WorkPackagesPage root;

            // The view's own name scope (it holds "List"); no other name scope encloses the
            // templates here, so _scope85, _scope86 and _scope96 stay null and are skipped.
            internal INameScope _scope0;
            internal INameScope _scope85;
            internal INameScope _scope86;
            internal INameScope _scope96;

            /// <summary>
            /// Builds one row for a worker: an icon cell, the name, optional overtime and
            /// double-time badges, and standard hours. Tapping anywhere on the row runs the
            /// timesheet command.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Grid grid = new Grid();
                Grid workerIconGrid = new Grid();
                // Each row gets its own name scope so that every row's "workerIconGrid" is
                // registered separately and names don't clash between rows.
                NameScope _nameScope = new NameScope();
                NameScope.SetNameScope(grid, _nameScope);
                ((INameScope)_nameScope).RegisterName("workerIconGrid", workerIconGrid);
                // StyleId is set only when it is empty, so a value that is already there is kept.
                if (workerIconGrid.StyleId == null)
                {
                    workerIconGrid.StyleId = "workerIconGrid";
                }
                grid.Padding = new Thickness(0d, 10d);

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.AutomationId = "EditWkpgButton";
                // The command lives on the list's binding context rather than on the row item, so
                // the binding uses the element registered as "List" as its source. If "List" is
                // not found, the source is null and tapping the row runs no command.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.WorkPackagesPageViewModel.OpenTimeSheet", BindingMode.OneWay, source: FindReference("List", _nameScope)));
                // The command receives the row's WorkPackageId, not the whole row item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("WorkPackageId"));
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                // Columns are icon, name and three badges or values. Only the name column takes
                // Star width, so a long name is truncated before the hour columns are squeezed.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                workerIconGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                FontAwesomeLabel userIcon = new FontAwesomeLabel();
                userIcon.FontSize = 13d;
                userIcon.Margin = new Thickness(10d, 0d);
                userIcon.HorizontalTextAlignment = TextAlignment.Start;
                userIcon.VerticalTextAlignment = TextAlignment.Center;
                userIcon.SetValue(FontAwesomeLabel.CurvedBackgroundColorProperty, Colors.Transparent);
                userIcon.TextColor = (Color)FindResource("lightGrey");
                userIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_user_circle);
                workerIconGrid.Children.Add(userIcon);

                FontAwesomeLabel outsideTeamIcon = new FontAwesomeLabel();
                outsideTeamIcon.FontSize = 10d;
                outsideTeamIcon.VerticalTextAlignment = TextAlignment.Start;
                // The left margin of 23 is the user icon's 10 left margin plus about a 13-point
                // glyph, which puts the arrow at the icon's right edge. The top margin of -2 lifts
                // it slightly above the icon so it reads as a corner marker.
                outsideTeamIcon.Margin = new Thickness(23d, -2d, 0d, 0d);
                outsideTeamIcon.TextColor = (Color)FindResource("lightGrey");
                outsideTeamIcon.BackgroundColor = Colors.Transparent;
                outsideTeamIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_arrow_right);
                // The marker appears only when IsOutsideTeam is true.
                outsideTeamIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOutsideTeam", BindingMode.OneWay));
                workerIconGrid.Children.Add(outsideTeamIcon);
                // workerIconGrid has no Grid.SetColumn call, so it stays in column 0.
                grid.Children.Add(workerIconGrid);

                Label nameLabel = new Label();
                Grid.SetColumn(nameLabel, 1);
                nameLabel.VerticalOptions = LayoutOptions.Center;
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                nameLabel.SetBinding(Label.TextProperty, new Binding("FullName", BindingMode.OneWay));
                nameLabel.AutomationId = "PeopleWorkPackageName";
                grid.Children.Add(nameLabel);

                RadBorder border2 = new RadBorder();
                Grid.SetColumn(border2, 2);
                border2.SetValue(RadBorder.CornerRadiusProperty, new Thickness(4d));
                border2.BackgroundColor = (Color)FindResource("primary");
                border2.Opacity = 0.6;
                border2.VerticalOptions = LayoutOptions.Center;
                border2.Padding = new Thickness(2d, 0d);
                border2.Margin = new Thickness(4d, 0d, 2d, 0d);
                // The overtime badge can be hidden on its own, and its Auto column then collapses
                // to no width.
                border2.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleOvertime"));
                StackLayout overtimextStackLayout = new StackLayout();
                overtimextStackLayout.Orientation = StackOrientation.Horizontal;

                Label overtimex = new Label();
                // The label text is looked up from the list's Texts with a group/key parameter, so
                // a label text is shared by every row.
                overtimex.SetBinding(Label.TextProperty, new Binding("BindingContext.Texts",
                    converter: (IValueConverter)FindResource("TextConverter"),
                    converterParameter: "group:Mobile_TimeRecording;key:PeoplePage_OT",
                    source: FindReference("List", _nameScope)));
                overtimex.VerticalOptions = LayoutOptions.Center;
                overtimex.TextColor = Colors.White;
                // Label sizes follow the platform's Micro named size rather than a fixed point
                // value.
                overtimex.FontSize = Device.GetNamedSize(NamedSize.Micro, overtimex.GetType());
                overtimextStackLayout.Children.Add(overtimex);

                Label overtimex3 = new Label();
                overtimex3.Margin = new Thickness(0d, 0d, 0d, 0d);
                overtimex3.SetBinding(Label.TextProperty, new Binding("OverTime", converter: (IValueConverter)FindResource("cnvTime")));
                overtimex3.TextColor = Colors.White;
                overtimex3.VerticalOptions = LayoutOptions.Center;
                overtimex3.FontSize = Device.GetNamedSize(NamedSize.Micro, overtimex3.GetType());
                overtimextStackLayout.Children.Add(overtimex3);
                border2.Content = overtimextStackLayout;
                grid.Children.Add(border2);

                RadBorder border3 = new RadBorder();
                Grid.SetColumn(border3, 3);
                border3.SetValue(RadBorder.CornerRadiusProperty, new Thickness(4d));
                border3.BackgroundColor = (Color)FindResource("primary");
                border3.Opacity = 0.6;
                border3.VerticalOptions = LayoutOptions.Center;
                border3.Padding = new Thickness(2d, 0d);
                border3.Margin = new Thickness(2d, 0d, 4d, 0d);
                // Same layout as the overtime badge, but the margins are mirrored (2 left, 4
                // right) so the two badges sit 4 apart.
                border3.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleDoubleTime"));
                StackLayout doubletimeStackLayout = new StackLayout();
                doubletimeStackLayout.Orientation = StackOrientation.Horizontal;

                Label doubletimex2 = new Label();
                doubletimex2.SetBinding(Label.TextProperty, new Binding("BindingContext.Texts",
                    converter: (IValueConverter)FindResource("TextConverter"),
                    converterParameter: "group:Mobile_TimeRecording;key:PeoplePage_DT",
                    source: FindReference("List", _nameScope)));
                doubletimex2.TextColor = Colors.White;
                doubletimex2.VerticalOptions = LayoutOptions.Center;
                doubletimex2.FontSize = Device.GetNamedSize(NamedSize.Micro, doubletimex2.GetType());
                doubletimeStackLayout.Children.Add(doubletimex2);

                Label doubletimex3 = new Label();
                doubletimex3.Margin = new Thickness(0d, 0d, 0d, 0d);
                doubletimex3.SetBinding(Label.TextProperty, new Binding("DoubleTime", converter: (IValueConverter)FindResource("cnvTime")));
                doubletimex3.TextColor = Colors.White;
                doubletimex3.VerticalOptions = LayoutOptions.Center;
                doubletimex3.FontSize = Device.GetNamedSize(NamedSize.Micro, doubletimex3.GetType());
                doubletimeStackLayout.Children.Add(doubletimex3);
                border3.Content = doubletimeStackLayout;
                grid.Children.Add(border3);

                Label plusTimex2 = new Label();
                Grid.SetColumn(plusTimex2, 4);
                plusTimex2.VerticalOptions = LayoutOptions.Center;
                // The right margin of 15 keeps the hours clear of the row's right edge.
                plusTimex2.Margin = new Thickness(0d, 0d, 15d, 0d);
                plusTimex2.SetBinding(Label.TextProperty, new Binding("StandardTime", converter: (IValueConverter)FindResource("cnvTime")));
                plusTimex2.AutomationId = "PeopleWorkPackageHours";
                grid.Children.Add(plusTimex2);
                return grid;
            }

            /// <summary>
            /// Looks a name up in the row's own scope first, then in the scopes held by the
            /// enclosing class, and returns the first non-null hit. The order matters because a
            /// name found in an earlier scope hides the same name in a later one. A scope that is
            /// null is skipped, and if no scope knows the name the result is null.
            /// </summary>
            private object FindReference(string name, NameScope templateScope)
            {
                foreach (INameScope scope in new INameScope[] { templateScope, _scope96, _scope86, _scope85, _scope0 })
                {
                    object value = scope?.FindByName(name);
                    if (value != null)
                    {
                        return value;
                    }
                }
                return null;
            }

            /// <summary>
            /// Searches the resources of each element in parentValues in order, then the
            /// application resources, and returns the first match. A missing key gives null.
            /// Because the callers cast the result to Color or IValueConverter, a missing Color key
            /// throws when unboxed.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (object parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                    {
                        return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue;
                }
                return null;
            }
        }
    }
}
