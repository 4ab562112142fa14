using System.Collections.Generic;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Controls;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.LEM
{
    public partial class WorkPackagesPage : ContentView
    {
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
    }
}
