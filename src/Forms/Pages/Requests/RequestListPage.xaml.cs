using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Requests
{
    public partial class RequestListPage : Custom.TelvavikPathContentPage
    {
        /// <summary>
        /// The view model goes to the base page, which sets it as the binding context.
        /// </summary>
        public RequestListPage(PageViewModel pageViewModel) : base(pageViewModel)
        {
            InitializeComponent();
            // Rows are built by CreateRequestItemTemplate, which binds the members of
            // RequestListItemViewModel.
            RequestList.ItemTemplate = CreateRequestItemTemplate();
        }

        private DataTemplate CreateRequestItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var cnvPrimaryColor = GetResource<IValueConverter>("cnvPrimaryColor");
                var cnvBoolToOpacity = GetResource<IValueConverter>("cnvBoolToOpacity");
                var cnvItalicFont = GetResource<IValueConverter>("cnvItalicFont");
                var cnvInverseBoolean = GetResource<IValueConverter>("cnvInverseBoolean");
                var textConverter = GetResource<IValueConverter>("TextConverter");
                var cnvStatusColor = GetResource<IValueConverter>("cnvStatusColor");

                var rootGrid = new Grid();
                rootGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsHarmed", BindingMode.OneWay, cnvPrimaryColor, "white"));
                rootGrid.SetBinding(VisualElement.OpacityProperty, new Binding("IsHarmed", BindingMode.OneWay, cnvBoolToOpacity, "0.7"));

                var itemGrid = new Grid
                {
                    AutomationId = "ListViewItem",
                    Margin = new Thickness(10, 0),
                    Padding = new Thickness(0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Auto)
                    }
                };
                Grid.SetColumn(itemGrid, 0);
                Grid.SetRow(itemGrid, 0);
                itemGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsHarmed", BindingMode.OneWay, cnvPrimaryColor, "white"));
                itemGrid.SetBinding(VisualElement.OpacityProperty, new Binding("IsHarmed", BindingMode.OneWay, cnvBoolToOpacity, "0.7"));

                var infoStack = new StackLayout
                {
                    Margin = new Thickness(0, 2),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(infoStack, 0);

                var headerStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };

                var scaffoldLabel = new Label
                {
                    AutomationId = "ScaffoldId",
                    VerticalOptions = LayoutOptions.Center
                };
                scaffoldLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", BindingMode.OneWay, cnvItalicFont));
                scaffoldLabel.SetBinding(Label.TextColorProperty, new Binding("IsNotHarmed", BindingMode.OneWay, cnvPrimaryColor, "gray"));
                scaffoldLabel.SetBinding(Label.TextProperty, new Binding("ScaffoldLabel", BindingMode.OneWay));
                scaffoldLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ScaffoldLabelIsVisible", BindingMode.OneWay));
                headerStack.Children.Add(scaffoldLabel);

                var requestLabelIdLabel = new Label
                {
                    AutomationId = "RequestLabelId",
                    VerticalOptions = LayoutOptions.Center
                };
                requestLabelIdLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLocalOnly", BindingMode.OneWay, cnvInverseBoolean));
                requestLabelIdLabel.SetBinding(View.MarginProperty, new Binding("RequestLabelIdMargin", BindingMode.OneWay));
                requestLabelIdLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", BindingMode.OneWay, cnvItalicFont));
                requestLabelIdLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.Texts", converter: textConverter, converterParameter: "group:Mobile_Main;key:InspectionListPage_InspectionLabelId", source: RequestList));
                headerStack.Children.Add(requestLabelIdLabel);

                var separatorLabel = new Label
                {
                    Text = ":",
                    VerticalOptions = LayoutOptions.Center
                };
                separatorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLocalOnly", BindingMode.OneWay, cnvInverseBoolean));
                separatorLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", BindingMode.OneWay, cnvItalicFont));
                headerStack.Children.Add(separatorLabel);

                var requestIdLabel = new Label
                {
                    AutomationId = "RequestId",
                    VerticalOptions = LayoutOptions.Center
                };
                requestIdLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLocalOnly", BindingMode.OneWay, cnvInverseBoolean));
                requestIdLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", BindingMode.OneWay, cnvItalicFont));
                requestIdLabel.SetBinding(Label.TextProperty, new Binding("Label", BindingMode.OneWay));
                headerStack.Children.Add(requestIdLabel);

                infoStack.Children.Add(headerStack);

                var projectAreaNameLabel = new Label
                {
                    AutomationId = "ProjectAreaNameLabel",
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.Center
                };
                projectAreaNameLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", BindingMode.OneWay, cnvItalicFont));
                projectAreaNameLabel.SetBinding(Label.TextProperty, new Binding("ProjectAreaLabel", BindingMode.OneWay));
                infoStack.Children.Add(projectAreaNameLabel);

                itemGrid.Children.Add(infoStack);

                var statusStack = new StackLayout
                {
                    Margin = new Thickness(0, 2),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(statusStack, 1);

                var requestStatusLabel = new Label
                {
                    AutomationId = "RequestStatus",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    HorizontalOptions = LayoutOptions.End,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                requestStatusLabel.SetBinding(Label.TextProperty, new Binding("StatusLabel"));
                requestStatusLabel.SetBinding(Label.TextColorProperty, new Binding(".", BindingMode.OneWay, cnvStatusColor));
                statusStack.Children.Add(requestStatusLabel);

                var requisitionStatusLabel = new Label
                {
                    AutomationId = "RequisitionStatus",
                    TextColor = GetResource<Color>("gray"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.End,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                requisitionStatusLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", BindingMode.OneWay, cnvItalicFont));
                requisitionStatusLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("RequisitionStatusLabelIsVisible", BindingMode.OneWay));
                requisitionStatusLabel.SetBinding(Label.TextProperty, new Binding("RequisitionStatusLabel", BindingMode.OneWay));
                statusStack.Children.Add(requisitionStatusLabel);

                itemGrid.Children.Add(statusStack);

                var removeRequestButton = new FontAwesomeLabel
                {
                    AutomationId = "RemoveRequestButton",
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HeightRequest = 45,
                    WidthRequest = 45,
                    FontSize = 20,
                    Margin = new Thickness(10)
                };
                Grid.SetColumn(removeRequestButton, 2);
                removeRequestButton.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_trash_alt);
                removeRequestButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLocalOnly"));
                removeRequestButton.SetBinding(Label.TextColorProperty, new Binding("IsNotHarmed", BindingMode.OneWay, cnvPrimaryColor, "white"));
                removeRequestButton.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.DeleteRequestCommand", BindingMode.OneWay, source: RequestList));
                removeRequestButton.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
                itemGrid.Children.Add(removeRequestButton);

                var requestPhotoButton = new FontAwesomeLabel
                {
                    AutomationId = "RequestPhotoButton",
                    HeightRequest = 45,
                    WidthRequest = 45,
                    FontSize = 20,
                    Margin = new Thickness(10),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(requestPhotoButton, 3);
                requestPhotoButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsMobilePictureManagementOn", BindingMode.OneWay, source: RequestList));
                requestPhotoButton.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_camera_alt);
                requestPhotoButton.TextColor = GetResource<Color>("gray");
                requestPhotoButton.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.AddPicturesCommand", source: RequestList));
                requestPhotoButton.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
                itemGrid.Children.Add(requestPhotoButton);

                var readyToSyncIndicator = new BoxView
                {
                    AutomationId = "IsReadyToSyncIndicator",
                    Margin = new Thickness(0, 10),
                    BackgroundColor = GetResource<Color>("darkGreen"),
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 3
                };
                Grid.SetColumn(readyToSyncIndicator, 4);
                readyToSyncIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadyToSync", BindingMode.OneWay));
                itemGrid.Children.Add(readyToSyncIndicator);

                var notReadyToSyncIndicator = new BoxView
                {
                    Margin = new Thickness(0, 10),
                    BackgroundColor = Colors.Transparent,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 3
                };
                Grid.SetColumn(notReadyToSyncIndicator, 5);
                notReadyToSyncIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadyToSync", BindingMode.OneWay, cnvInverseBoolean));
                itemGrid.Children.Add(notReadyToSyncIndicator);

                rootGrid.Children.Add(itemGrid);

                var firstRemoteItemSeparator = new BoxView
                {
                    BackgroundColor = GetResource<Color>("lightGrey"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.Start,
                    HeightRequest = 1
                };
                Grid.SetColumn(firstRemoteItemSeparator, 0);
                Grid.SetRow(firstRemoteItemSeparator, 0);
                firstRemoteItemSeparator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFirstRemoteItem", BindingMode.OneWay));
                rootGrid.Children.Add(firstRemoteItemSeparator);

                return rootGrid;
            });
        }

        private T GetResource<T>(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (T)value;
            return (T)Application.Current.Resources[key];
        }
    }
}
