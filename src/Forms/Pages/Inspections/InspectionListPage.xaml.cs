/*
 * Builds the inspection list page: the constructor creates the XAML tree and takes the page view
 * model from the service locator, and two nested loaders build in code the group header and the
 * row shown for each inspection in inspectionList. Both loaders get converters and colors through
 * FindResource, which searches the page's resources before the application's. Each row binds its
 * labels and indicators to its inspection item, and binds its delete, picture and checklist
 * buttons to commands on the list's BindingContext, passing the item itself as the command
 * parameter. A loader's root must point at the page, after InitializeComponent has created
 * inspectionList, before LoadDataTemplate is called.
 */
using System.Collections.Generic;
using System.ComponentModel;
using CommonServiceLocator;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Inspections.InspectionListPage;
using INameScope = Microsoft.Maui.Controls.Internals.INameScope;

namespace ZalreTia.Forms.Pages.Inspections
{
    public partial class InspectionListPage : TelvavikPathContentPage
    {
        private StackLayout FilterPanel;
        private CustomRadComboBox ProjectPicker;
        private CustomRadComboBox AreaPicker;
        private FontAwesomeLabel SearchAgainButton;
        /// <summary>
        /// The row loader reads this field as the binding source for every command and page-level
        /// flag in a row, so it must be assigned before any row is built.
        /// </summary>
        private ExtendedCollectionView inspectionList;

        /// <summary>
        /// Because the view model is assigned after the tree exists, it reaches the child elements
        /// through BindingContext inheritance rather than being set on each one.
        /// </summary>
        public InspectionListPage()
        {
            // Builds the tree of InspectionListPage.xaml.g.cs, creating inspectionList, whose
            // BindingContext supplies row commands.
            InitializeComponent();
            // The page is pushed by key, so it takes its view model from the container.
            BindingContext = ServiceLocator.Current.GetInstance<InspectionListPageViewModel>();
        }

        /// <summary>
        /// The filter panel shows and hides above the list, so the page is measured again.
        /// </summary>
        private void BindableObject_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of IsVisible triggers a new measure; every other property change
            // passes through untouched, and the null-conditional skips the call when Content is
            // null or is not an IView.
            if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
            {
                (this.Content as IView)?.InvalidateMeasure();
            }
        }

        /// <summary>
        /// The factory runs once per header view created, so every header gets its own Grid and
        /// Label, and the resources are looked up again each time.
        /// </summary>
        private DataTemplate CreatePlannedDateTemplate()
        {
            // The lambda captures this page, so FindResource searches this page's dictionary first
            // even when the template is built for a loader.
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
                // The group's PlannedDate reaches the label only through the cnvDate converter,
                // and OneWay means edits never flow back to the group.
                label.SetBinding(Label.TextProperty,
                    new Binding("PlannedDate", BindingMode.OneWay, (IValueConverter)FindResource("cnvDate")));

                grid.Children.Add(label);
                return grid;
            });
        }

        /// <summary>
        /// Page resources shadow application resources with the same key; for example, a "primary"
        /// key defined on the page wins over the application's "primary".
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            // Application.Current is checked first, so when no application object exists the
            // lookup simply falls through to null.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // Callers cast the result directly, so a key found in neither dictionary gives them a
            // null converter or color rather than an exception here.
            return null;
        }

        /// <summary>
        /// Group header of the list: the planned date of the group.
        /// </summary>
        private sealed class GroupHeaderTemplateLoader
        {
            // Name scopes and parents handed over by InitializeComponent, as a compiled template
            // gets them.
            internal INameScope _scope0, _scope1, _scope2, _scope3, _scope4, _scope5, _scope6, _scope7, _scope8, _scope9,
                _scope10, _scope11, _scope12, _scope13, _scope14, _scope15, _scope16, _scope17, _scope18,
                _scope19, _scope20, _scope21, _scope22, _scope23, _scope24, _scope25, _scope26, _scope27,
                _scope28, _scope29, _scope30, _scope31, _scope32, _scope33, _scope34, _scope35, _scope36,
                _scope37, _scope38, _scope39, _scope40, _scope41, _scope42, _scope43, _scope44, _scope45,
                _scope46, _scope47, _scope48, _scope49, _scope50, _scope51, _scope52, _scope53, _scope54,
                _scope55, _scope56, _scope57, _scope58, _scope59, _scope60, _scope61, _scope62, _scope63,
                _scope64, _scope65, _scope66, _scope67, _scope68, _scope69, _scope70, _scope71, _scope72,
                _scope73, _scope74, _scope75, _scope76, _scope77, _scope78, _scope79, _scope80, _scope81,
                _scope82, _scope83, _scope84, _scope85, _scope86, _scope87, _scope88, _scope89, _scope90,
                _scope91, _scope92, _scope93, _scope94, _scope95, _scope96, _scope97, _scope98, _scope99,
                _scope100, _scope101, _scope102, _scope103, _scope104, _scope105, _scope106, _scope107,
                _scope108, _scope109, _scope110, _scope111, _scope112, _scope113, _scope114, _scope115,
                _scope116, _scope117, _scope118, _scope119, _scope120, _scope121, _scope122, _scope123,
                _scope124, _scope125, _scope126, _scope127, _scope128, _scope129, _scope130, _scope131,
                _scope132, _scope133, _scope134, _scope135, _scope136, _scope137, _scope138, _scope139,
                _scope140, _scope141, _scope142, _scope143, _scope144, _scope145, _scope146, _scope147,
                _scope148, _scope149, _scope150, _scope151, _scope152, _scope153, _scope154, _scope155,
                _scope156, _scope157, _scope158, _scope159, _scope160, _scope161, _scope162, _scope163,
                _scope164, _scope165, _scope166, _scope167, _scope168, _scope169, _scope170, _scope171,
                _scope172, _scope173, _scope174, _scope175, _scope176, _scope177, _scope178, _scope179,
                _scope180, _scope181, _scope182, _scope183, _scope184, _scope185, _scope186, _scope187,
                _scope188, _scope189, _scope190, _scope191, _scope192, _scope193, _scope194, _scope195,
                _scope196, _scope197, _scope198, _scope199, _scope200, _scope201, _scope202, _scope203,
                _scope204, _scope205, _scope206, _scope207, _scope208, _scope209, _scope210, _scope211,
                _scope212, _scope213, _scope214, _scope215, _scope216, _scope217, _scope218, _scope219,
                _scope220, _scope221, _scope222, _scope223, _scope224, _scope225, _scope226, _scope227,
                _scope228, _scope229, _scope230, _scope231, _scope232, _scope233, _scope234, _scope235,
                _scope236, _scope237, _scope238, _scope239, _scope240, _scope241, _scope242, _scope243,
                _scope244, _scope245, _scope246, _scope247, _scope248, _scope249, _scope250, _scope251,
                _scope252, _scope253, _scope254, _scope255, _scope256, _scope257, _scope258, _scope259,
                _scope260, _scope261, _scope262, _scope263, _scope264, _scope265, _scope266, _scope267,
                _scope268, _scope269;
            internal object[] parentValues;
            /// <summary>
            /// LoadDataTemplate dereferences this without a check, so it must be set before the
            /// first call.
            /// </summary>
            internal InspectionListPage root;

            internal object LoadDataTemplate()
            {
                // A new DataTemplate is built and its content created at once, so each call
                // returns one fresh header view.
                return root.CreatePlannedDateTemplate().CreateContent();
            }
        }

        /// <summary>
        /// One inspection task: scaffold, number, project and area, and its delete, picture and
        /// checklist buttons, which bind to the page view model through the list.
        /// </summary>
        private sealed class ItemTemplateLoader
        {
            internal INameScope _scope0, _scope1, _scope2, _scope3, _scope4, _scope5, _scope6, _scope7, _scope8, _scope9,
                _scope10, _scope11, _scope12, _scope13, _scope14, _scope15, _scope16, _scope17, _scope18,
                _scope19, _scope20, _scope21, _scope22, _scope23, _scope24, _scope25, _scope26, _scope27,
                _scope28, _scope29, _scope30, _scope31, _scope32, _scope33, _scope34, _scope35, _scope36,
                _scope37, _scope38, _scope39, _scope40, _scope41, _scope42, _scope43, _scope44, _scope45,
                _scope46, _scope47, _scope48, _scope49, _scope50, _scope51, _scope52, _scope53, _scope54,
                _scope55, _scope56, _scope57, _scope58, _scope59, _scope60, _scope61, _scope62, _scope63,
                _scope64, _scope65, _scope66, _scope67, _scope68, _scope69, _scope70, _scope71, _scope72,
                _scope73, _scope74, _scope75, _scope76, _scope77, _scope78, _scope79, _scope80, _scope81,
                _scope82, _scope83, _scope84, _scope85, _scope86, _scope87, _scope88, _scope89, _scope90,
                _scope91, _scope92, _scope93, _scope94, _scope95, _scope96, _scope97, _scope98, _scope99,
                _scope100, _scope101, _scope102, _scope103, _scope104, _scope105, _scope106, _scope107,
                _scope108, _scope109, _scope110, _scope111, _scope112, _scope113, _scope114, _scope115,
                _scope116, _scope117, _scope118, _scope119, _scope120, _scope121, _scope122, _scope123,
                _scope124, _scope125, _scope126, _scope127, _scope128, _scope129, _scope130, _scope131,
                _scope132, _scope133, _scope134, _scope135, _scope136, _scope137, _scope138, _scope139,
                _scope140, _scope141, _scope142, _scope143, _scope144, _scope145, _scope146, _scope147,
                _scope148, _scope149, _scope150, _scope151, _scope152, _scope153, _scope154, _scope155,
                _scope156, _scope157, _scope158, _scope159, _scope160, _scope161, _scope162, _scope163,
                _scope164, _scope165, _scope166, _scope167, _scope168, _scope169, _scope170, _scope171,
                _scope172, _scope173, _scope174, _scope175, _scope176, _scope177, _scope178, _scope179,
                _scope180, _scope181, _scope182, _scope183, _scope184, _scope185, _scope186, _scope187,
                _scope188, _scope189, _scope190, _scope191, _scope192, _scope193, _scope194, _scope195,
                _scope196, _scope197, _scope198, _scope199, _scope200, _scope201, _scope202, _scope203,
                _scope204, _scope205, _scope206, _scope207, _scope208, _scope209, _scope210, _scope211,
                _scope212, _scope213, _scope214, _scope215, _scope216, _scope217, _scope218, _scope219,
                _scope220, _scope221, _scope222, _scope223, _scope224, _scope225, _scope226, _scope227,
                _scope228, _scope229, _scope230, _scope231, _scope232, _scope233, _scope234, _scope235,
                _scope236, _scope237, _scope238, _scope239, _scope240, _scope241, _scope242, _scope243,
                _scope244, _scope245, _scope246, _scope247, _scope248, _scope249, _scope250, _scope251,
                _scope252, _scope253, _scope254, _scope255, _scope256, _scope257, _scope258, _scope259,
                _scope260, _scope261, _scope262, _scope263, _scope264, _scope265, _scope266, _scope267,
                _scope268, _scope269;
            internal object[] parentValues;
            internal InspectionListPage root;

            internal object LoadDataTemplate()
            {
                // The list is used as an explicit binding source, so paths of the form
                // "BindingContext.X" resolve against whatever the list's BindingContext is, not
                // against the row's inspection item.
                var list = root.inspectionList;
                // The converters are looked up once per row built; a missing key leaves the
                // converter null, and the matching binding then passes its value through
                // unconverted.
                var primaryColorConverter = (IValueConverter)root.FindResource("cnvPrimaryColor");
                var fontAttributeConverter = (IValueConverter)root.FindResource("cnvFontAttribute");
                var boolToOpacityConverter = (IValueConverter)root.FindResource("cnvBoolToOpacity");
                var inspectionStateColorConverter = (IValueConverter)root.FindResource("cnvInspectionStateColor");
                var inverseBooleanConverter = (IValueConverter)root.FindResource("cnvInverseBoolean");
                var textConverter = (IValueConverter)root.FindResource("TextConverter");

                var grid = new Grid
                {
                    AutomationId = "ListViewItem",
                    Padding = new Thickness(10, 0, 0, 0)
                };
                // IsHarmed drives both the background and the opacity of the whole row; "white"
                // and "0.7" are converter parameters handed to the converters, not the final
                // values.
                grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsHarmed", BindingMode.OneWay, primaryColorConverter, "white"));
                grid.SetBinding(VisualElement.OpacityProperty, new Binding("IsHarmed", BindingMode.OneWay, boolToOpacityConverter, "0.7"));
                // Column 0 takes all remaining width for the text; columns 1 to 4 size to their
                // content and hold, in order, the remove, photo and checklist buttons and the sync
                // bar.
                grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
                grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
                grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
                grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
                grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));

                var textPanel = new StackLayout
                {
                    Margin = new Thickness(0, 2),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(textPanel, 0);

                var titlePanel = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var scaffoldLabel = new Label
                {
                    AutomationId = "ScaffoldId",
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalOptions = LayoutOptions.Center
                };
                // Binding "." hands the whole inspection item to cnvFontAttribute, so the weight
                // can depend on several of its properties; every text label in the row uses the
                // same binding.
                scaffoldLabel.SetBinding(Label.FontAttributesProperty, new Binding(".", converter: fontAttributeConverter));
                scaffoldLabel.SetBinding(Label.TextProperty, new Binding("ScaffoldLabel", BindingMode.OneWay));
                // The scaffold label colors itself from IsNotHarmed with the "gray" parameter,
                // while the remove button uses the same property with "white".
                scaffoldLabel.SetBinding(Label.TextColorProperty, new Binding("IsNotHarmed", BindingMode.OneWay, primaryColorConverter, "gray"));
                titlePanel.Children.Add(scaffoldLabel);

                var inspectionLabelId = new Label
                {
                    AutomationId = "InspectionLabelId",
                    Margin = new Thickness(4, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center
                };
                // The id label, the colon and the id are visible only while IsReadOnly is true;
                // the scaffold label and the project line show in every state.
                inspectionLabelId.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly"));
                inspectionLabelId.SetBinding(Label.FontAttributesProperty, new Binding(".", converter: fontAttributeConverter));
                // The caption does not depend on the row item: it comes from the Texts object on
                // the list's BindingContext, and TextConverter receives a parameter that names a
                // text group and key.
                inspectionLabelId.SetBinding(Label.TextProperty, new Binding("BindingContext.Texts", converter: textConverter,
                    converterParameter: "group:Mobile_Main;key:InspectionListPage_InspectionLabelId", source: list));
                titlePanel.Children.Add(inspectionLabelId);

                var separator = new Label
                {
                    Text = ":",
                    VerticalOptions = LayoutOptions.Center
                };
                separator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly"));
                separator.SetBinding(Label.FontAttributesProperty, new Binding(".", converter: fontAttributeConverter));
                titlePanel.Children.Add(separator);

                // TailTruncation cuts a long id at its end with an ellipsis, whereas the scaffold
                // label uses NoWrap and is never shortened this way.
                var inspectionId = new Label
                {
                    AutomationId = "InspectionId",
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                inspectionId.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly"));
                inspectionId.SetBinding(Label.FontAttributesProperty, new Binding(".", converter: fontAttributeConverter));
                inspectionId.SetBinding(Label.TextProperty, new Binding("Label", BindingMode.OneWay));
                titlePanel.Children.Add(inspectionId);
                textPanel.Children.Add(titlePanel);

                var projectAreaName = new Label
                {
                    AutomationId = "ProjectAreaNameLabel",
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Center
                };
                projectAreaName.SetBinding(Label.FontAttributesProperty, new Binding(".", converter: fontAttributeConverter));
                projectAreaName.SetBinding(Label.TextProperty, new Binding("ProjectAreaName", BindingMode.OneWay));
                textPanel.Children.Add(projectAreaName);
                grid.Children.Add(textPanel);

                // Visibility follows the item's IsPossibleToRemove, so rows that cannot be removed
                // leave column 1 empty.
                var removeButton = CreateIconButton("RemoveInspectionTaskButton", 1, Icon.FA_trash_alt);
                removeButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPossibleToRemove"));
                removeButton.SetBinding(Label.TextColorProperty, new Binding("IsNotHarmed", BindingMode.OneWay, primaryColorConverter, "white"));
                // The delete command comes from the list's BindingContext and its parameter is the
                // row item, so the view model learns which inspection to delete.
                removeButton.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.InspectionDeleteCommand", BindingMode.OneWay, source: list));
                removeButton.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
                grid.Children.Add(removeButton);

                var photoButton = CreateIconButton("InspectionPhotoButton", 2, Icon.FA_camera_alt);
                // Whether the photo button shows is a page-wide flag from the list's
                // BindingContext, so it is the same for every row, not decided per item.
                photoButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsMobilePictureManagementOn", BindingMode.OneWay, source: list));
                // The photo icon color is fixed from the "gray" resource at build time and is not
                // bound.
                photoButton.TextColor = (Color)root.FindResource("gray");
                photoButton.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.AddPicturesCommand", source: list));
                photoButton.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
                grid.Children.Add(photoButton);

                var checkListButton = CreateIconButton("OpenCheckList", 3, Icon.FA_List);
                // The whole item goes to cnvInspectionStateColor, so the checklist icon color
                // reflects the inspection's state.
                checkListButton.SetBinding(Label.TextColorProperty, new Binding(".", converter: inspectionStateColorConverter));
                checkListButton.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.InspectionCheckListCommand", source: list));
                checkListButton.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
                grid.Children.Add(checkListButton);

                // Both sync boxes sit in column 4 and bind to IsReadyToSync, the second through
                // cnvInverseBoolean; the transparent box stands in when the item is not ready, so
                // column 4 keeps its width and the buttons line up from row to row.
                var readyToSyncIndicator = CreateReadyToSyncBox((Color)root.FindResource("darkGreen"));
                readyToSyncIndicator.AutomationId = "ReadyToSyncIndicator";
                readyToSyncIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadyToSync", BindingMode.OneWay));
                grid.Children.Add(readyToSyncIndicator);

                var notReadyToSyncBox = CreateReadyToSyncBox(Colors.Transparent);
                notReadyToSyncBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadyToSync", BindingMode.OneWay, inverseBooleanConverter));
                grid.Children.Add(notReadyToSyncBox);

                return grid;
            }

            /// <summary>
            /// Each icon takes 45 by 45 plus a margin of 10 on each side and 15 above and below, so
            /// an icon column is 65 wide and 75 tall.
            /// </summary>
            private static FontAwesomeLabel CreateIconButton(string automationId, int column, string icon)
            {
                var button = new FontAwesomeLabel
                {
                    AutomationId = automationId,
                    IconAwesomeTag = icon,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HeightRequest = 45,
                    WidthRequest = 45,
                    FontSize = 20,
                    Margin = new Thickness(10, 15)
                };
                // The column is stored as an attached property and read by the grid once the
                // button is added to it.
                Grid.SetColumn(button, column);
                return button;
            }

            /// <summary>
            /// The ready-to-sync bar is 3 wide on Android; other platforms keep the default.
            /// </summary>
            private static BoxView CreateReadyToSyncBox(Color color)
            {
                var box = new BoxView
                {
                    Margin = new Thickness(3, 10),
                    BackgroundColor = color,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Only an Android entry is given; the assignment to WidthRequest converts the
                // OnPlatform value to a double for the running platform at that moment.
                var width = new OnPlatform<double>();
                // With the horizontal margin of 3 on each side, the bar takes 3 + 3 + 3 = 9 units
                // of width in column 4 on Android.
                width.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = 3d });
                box.WidthRequest = width;
                Grid.SetColumn(box, 4);
                return box;
            }
        }
    }
}
