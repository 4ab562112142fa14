using CommonServiceLocator;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Converters;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Inspections.InspectionCheckListPage;
using Telerik.Maui.Controls;
using Telerik.Maui.Controls.SlideView;

namespace ZalreTia.Forms.Pages.Inspections;

public partial class InspectionCheckListPage_iOS : TelvavikPathContentPage
{
    private ScrollView MainScrollView;
    private CustomRadComboBox CriteriaDataPicker;
    private RadSlideView CarouselCriteriaView;

    public InspectionCheckListPage_iOS()
    {
        InitializeComponent();

        // The combo box and slide view both bind SelectedCriteriaItem two-way, so picking a
        // criterion or swiping keeps the other in step.
        BindingContext = ServiceLocator.Current.GetInstance<InspectionCheckListPageViewModel>();
    }

    /// <summary>
    /// Builds the layout in code; converters and the indicator style are added to Resources before
    /// the slide view reads "IndicatorStyle".
    /// </summary>
    private void InitializeComponent()
    {
        var converters = new ResourceDictionary
        {
            { "cnvBold", new BooleanToBoldAttributeConverter() },
            { "cnvCustomColor", new CustomColorToGreyConverter() },
            { "cnvInverseBoolean", new InverseBooleanConverter() }
        };

        SetBinding(TitleProperty, new Binding("Title"));
        AutomationId = "InspectionCheckListPage";
        Resources.Add(converters);

        var indicatorStyle = new Style(typeof(SlideViewIndicator));
        indicatorStyle.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
        Resources.Add("IndicatorStyle", indicatorStyle);

        var rootGrid = new Grid();
        rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        MainScrollView = new ScrollView { StyleId = "MainScrollView" };
        MainScrollView.SetValue(Grid.RowProperty, 0);

        var contentGrid = new Grid();
        contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
        contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

        CriteriaDataPicker = new CustomRadComboBox { StyleId = "CriteriaDataPicker" };
        CriteriaDataPicker.SetValue(Element.AutomationIdProperty, "CriteriaDataPicker");
        CriteriaDataPicker.SetValue(View.MarginProperty, new Thickness(10, 10, 10, 0));
        CriteriaDataPicker.SetValue(RadComboBox.IsClearButtonVisibleProperty, false);
        CriteriaDataPicker.SetValue(RadComboBox.DisplayMemberPathProperty, "ShortTextWithIndex");
        CriteriaDataPicker.SetBinding(RadComboBox.ItemsSourceProperty, new Binding("CriteriaList"));
        CriteriaDataPicker.SetBinding(RadComboBox.SelectedItemProperty, new Binding("SelectedCriteriaItem", BindingMode.TwoWay));
        CriteriaDataPicker.SetValue(RadComboBox.ItemTemplateProperty, new DataTemplate(LoadCriteriaItemTemplate));
        CriteriaDataPicker.SetValue(RadComboBox.SelectedItemTemplateProperty, new DataTemplate(LoadCriteriaSelectedItemTemplate));
        CriteriaDataPicker.SetValue(RadComboBox.SelectionBoxTemplateProperty, new DataTemplate(LoadCriteriaSelectionBoxTemplate));
        contentGrid.Children.Add(CriteriaDataPicker);

        CarouselCriteriaView = new RadSlideView { StyleId = "CarouselCriteriaView" };
        CarouselCriteriaView.SetValue(Grid.RowProperty, 1);
        CarouselCriteriaView.SetValue(Element.AutomationIdProperty, "CarouselView");
        CarouselCriteriaView.SetValue(View.VerticalOptionsProperty, LayoutOptions.Fill);
        CarouselCriteriaView.IndicatorStyle = (Style)Resources["IndicatorStyle"];
        CarouselCriteriaView.SetBinding(RadSlideView.ItemsSourceProperty, new Binding("CriteriaList"));
        CarouselCriteriaView.SetBinding(RadSlideView.CurrentItemProperty, new Binding("SelectedCriteriaItem", BindingMode.TwoWay));
        CarouselCriteriaView.SetValue(RadSlideView.ItemTemplateProperty, new DataTemplate(LoadCriteriaSlideTemplate));
        contentGrid.Children.Add(CarouselCriteriaView);

        MainScrollView.Content = contentGrid;
        rootGrid.Children.Add(MainScrollView);

        var tabSwitcher = new TabSwitcher();
        tabSwitcher.SetValue(Grid.RowProperty, 1);
        tabSwitcher.SetBinding(TabSwitcher.TabsProperty, new Binding("InspectionTabComponent.Tabs"));
        tabSwitcher.SetValue(TabSwitcher.SelectedTabProperty, 1);
        tabSwitcher.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
        rootGrid.Children.Add(tabSwitcher);

        Content = rootGrid;
    }
}
