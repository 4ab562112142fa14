/*
 * Builds an inspection checklist page in code, with a combo box and a slide view bound to the same
 * view model list, CriteriaList. Both controls bind two-way to SelectedCriteriaItem, so picking a
 * criterion in one moves the other. LoadDataTemplate builds each slide: a position header, the
 * criterion text, three tappable answers and a comment editor. Each slide's binding context is its
 * own criterion item, so page-level values (count, commands, texts, visibility, read-only) are
 * read through CarouselCriteriaView's BindingContext instead. A tab switcher sits under the scroll
 * view, and the view model comes from the service locator once the tree exists.
 */
using CommonServiceLocator;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Converters;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Inspections.InspectionCheckListPage;
using Telerik.Maui.Controls;
using Telerik.Maui.Controls.SlideView;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Layouts;
using Telerik.Maui;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;

namespace ZalreTia.Forms.Pages.Inspections;

[XamlFilePath("Forms/Pages/Inspections/InspectionCheckListPage_iOS.xaml")]
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class InspectionCheckListPage_iOS : TelvavikPathContentPage
{
    /// <summary>
    /// Set inside InitializeComponent; CarouselCriteriaView must be assigned before any slide is
    /// built, since LoadDataTemplate uses it as a binding source.
    /// </summary>
    private ScrollView MainScrollView;
    private CustomRadComboBox CriteriaDataPicker;
    private RadSlideView CarouselCriteriaView;

    public InspectionCheckListPage_iOS()
    {
        // The tree and its bindings are created first, so assigning BindingContext afterwards
        // resolves every binding in one pass.
        InitializeComponent();

        // The view model is resolved from the service locator rather than passed in, so the page
        // has a parameterless constructor.
        BindingContext = ServiceLocator.Current.GetInstance<InspectionCheckListPageViewModel>();
    }

    /// <summary>
    /// The converter dictionary is added as a merged dictionary, which keeps "cnvBold",
    /// "cnvCustomColor" and "cnvInverseBoolean" reachable through Resources.TryGetValue in
    /// FindStaticResource. The indicator style hides the slide view's dots, because the combo box
    /// already shows position. The combo box has no row set, so it lands in row 0 of the content
    /// grid above the slide view. The tab switcher starts with tab index 1 selected.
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
        CriteriaDataPicker.SetValue(RadComboBox.ItemTemplateProperty, CreateFirstAnswerTemplate());
        CriteriaDataPicker.SetValue(RadComboBox.SelectedItemTemplateProperty, CreateSecondAnswerTemplate());
        CriteriaDataPicker.SetValue(RadComboBox.SelectionBoxTemplateProperty, CreateCheckListItemTemplate());
        contentGrid.Children.Add(CriteriaDataPicker);

        CarouselCriteriaView = new RadSlideView { StyleId = "CarouselCriteriaView" };
        CarouselCriteriaView.SetValue(Grid.RowProperty, 1);
        CarouselCriteriaView.SetValue(Element.AutomationIdProperty, "CarouselView");
        CarouselCriteriaView.SetValue(View.VerticalOptionsProperty, LayoutOptions.Fill);
        CarouselCriteriaView.IndicatorStyle = (Style)Resources["IndicatorStyle"];
        CarouselCriteriaView.SetBinding(RadSlideView.ItemsSourceProperty, new Binding("CriteriaList"));
        CarouselCriteriaView.SetBinding(RadSlideView.CurrentItemProperty, new Binding("SelectedCriteriaItem", BindingMode.TwoWay));
        CarouselCriteriaView.SetValue(RadSlideView.ItemTemplateProperty, new DataTemplate(LoadDataTemplate));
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

    /// <summary>
    /// Template for entries in the open dropdown: a 10x10 square filled from the item's
    /// AnswerColor, then its ShortTextWithIndex, so each criterion's answer state shows at a
    /// glance.
    /// </summary>
    private static DataTemplate CreateFirstAnswerTemplate()
    {
        return new DataTemplate(() =>
        {
            var layout = new HorizontalStackLayout { Padding = new Thickness(6) };

            var answerMarker = new BoxView
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 10,
                HeightRequest = 10
            };
            answerMarker.SetBinding(VisualElement.BackgroundColorProperty, "AnswerColor");
            layout.Children.Add(answerMarker);

            var textLabel = new Label { Margin = new Thickness(6, 0) };
            textLabel.SetBinding(Label.TextProperty, "ShortTextWithIndex");
            layout.Children.Add(textLabel);

            return layout;
        });
    }

    /// <summary>
    /// Same marker-and-text layout, used for the selected item in the list.
    /// </summary>
    private static DataTemplate CreateSecondAnswerTemplate()
    {
        return new DataTemplate(() =>
        {
            var layout = new HorizontalStackLayout { Padding = new Thickness(6) };

            var answerMarker = new BoxView
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 10,
                HeightRequest = 10
            };
            answerMarker.SetBinding(VisualElement.BackgroundColorProperty, "AnswerColor");
            layout.Children.Add(answerMarker);

            var textLabel = new Label { Margin = new Thickness(6, 0) };
            textLabel.SetBinding(Label.TextProperty, "ShortTextWithIndex");
            layout.Children.Add(textLabel);

            return layout;
        });
    }

    /// <summary>
    /// Same layout again, shown in the closed combo box, so the current criterion keeps its answer
    /// color while collapsed.
    /// </summary>
    private static DataTemplate CreateCheckListItemTemplate()
    {
        return new DataTemplate(() =>
        {
            var itemLayout = new HorizontalStackLayout
            {
                Padding = new Thickness(6)
            };

            var answerMarker = new BoxView
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 10,
                HeightRequest = 10
            };
            answerMarker.SetBinding(VisualElement.BackgroundColorProperty, "AnswerColor");
            itemLayout.Children.Add(answerMarker);

            var itemLabel = new Label
            {
                Margin = new Thickness(6, 0)
            };
            itemLabel.SetBinding(Label.TextProperty, "ShortTextWithIndex");
            itemLayout.Children.Add(itemLabel);

            return itemLayout;
        });
    }

    /// <summary>
    /// Called by the slide view's DataTemplate once per realized slide. Each call returns a new
    /// view tree whose BindingContext becomes one criterion item.
    /// </summary>
    private object LoadDataTemplate()
    {
        var commentEditor = new MultilineEditor
        {
            HeightRequest = 100,
        };

        var root = new StackLayout
        {
            Margin = new Thickness(10),
        };

        // Every slide gets its own name scope, so registering "CommentEditor" on each slide does
        // not collide with the same name on other slides.
        var nameScope = new NameScope();
        NameScope.SetNameScope(root, nameScope);
        ((INameScope)nameScope).RegisterName("CommentEditor", commentEditor);
        // StyleId is given the registered name only when nothing set it earlier.
        if (commentEditor.StyleId == null)
        {
            commentEditor.StyleId = "CommentEditor";
        }

        // Header: "<order index> / <criteria count>"
        var header = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.Center,
        };

        // FindStaticResource is cast straight to Color, so a missing "primary" key or a non-color
        // value fails here while the slide is built.
        var orderIndexLabel = new Label
        {
            AutomationId = "OrderIndex",
            HorizontalTextAlignment = TextAlignment.End,
            TextColor = (Color)FindStaticResource("primary"),
            FontAttributes = FontAttributes.Bold,
        };
        // OrderIndex comes from the criterion item itself, while the count beside it comes from
        // the page view model.
        orderIndexLabel.SetBinding(Label.TextProperty, new Binding("OrderIndex", BindingMode.OneWay));
        // Device.GetNamedSize picks the platform's Title font size for a Label; the same size is
        // reused for the separator, count and answer labels.
        orderIndexLabel.FontSize = Device.GetNamedSize(NamedSize.Title, orderIndexLabel.GetType());
        header.Children.Add(orderIndexLabel);

        var separatorLabel = new Label
        {
            Text = "/",
            FontAttributes = FontAttributes.Bold,
            TextColor = (Color)FindStaticResource("primary"),
        };
        separatorLabel.FontSize = Device.GetNamedSize(NamedSize.Title, separatorLabel.GetType());
        header.Children.Add(separatorLabel);

        var criteriaCountLabel = new Label
        {
            FontAttributes = FontAttributes.Bold,
            TextColor = (Color)FindStaticResource("primary"),
            VerticalTextAlignment = TextAlignment.End,
        };
        // The source is the slide view, so the path reaches the page view model's CriteriaCount;
        // with OrderIndex 3 and 12 criteria the header reads "3 / 12".
        criteriaCountLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.CriteriaCount", source: CarouselCriteriaView));
        criteriaCountLabel.FontSize = Device.GetNamedSize(NamedSize.Title, criteriaCountLabel.GetType());
        header.Children.Add(criteriaCountLabel);

        root.Children.Add(header);

        // Criterion text
        var textLabel = new Label
        {
            FontSize = 22,
            TextColor = (Color)FindStaticResource("black"),
        };
        textLabel.SetBinding(Label.TextProperty, new Binding("Text"));

        // A fixed 200-unit height with an always-visible bar keeps long criterion text from
        // pushing the answers down.
        var textScrollView = new ScrollView
        {
            HeightRequest = 200,
            VerticalScrollBarVisibility = ScrollBarVisibility.Always,
            Content = textLabel,
        };
        root.Children.Add(textScrollView);

        // Answers
        var answers = new StackLayout
        {
            Margin = new Thickness(0, 0, 0, 30),
            HorizontalOptions = LayoutOptions.Center,
        };

        var answerYes = new StackLayout
        {
            Margin = new Thickness(6, 10),
            HorizontalOptions = LayoutOptions.Center,
        };
        // Visibility is read from the page view model, so every slide shows or hides its Yes
        // answer together.
        answerYes.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.AnswerYesIsVisible", source: CarouselCriteriaView));
        var answerYesTap = new TapGestureRecognizer();
        // The command lives on the page view model.
        answerYesTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.AnswerYesCommand", source: CarouselCriteriaView));
        // Binding "." as the parameter passes the slide's criterion item, which tells the command
        // which criterion was answered.
        answerYesTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        answerYes.GestureRecognizers.Add(answerYesTap);

        var answerYesText = new Label
        {
            AutomationId = "AnswerYes",
            HorizontalTextAlignment = TextAlignment.Center,
        };
        // The label text comes from the view model's Texts via "TextConverter", looked up in page
        // resources and then application resources; the parameter names the group and key of the
        // caption.
        answerYesText.SetBinding(Label.TextProperty, new Binding("BindingContext.Texts",
            converter: (IValueConverter)FindStaticResource("TextConverter"),
            converterParameter: "group:Mobile_Main;key:InspectionCheckListPage_Yes",
            source: CarouselCriteriaView));
        // The item's AnswerYes flag and the color key "darkGreen" go to cnvCustomColor, which
        // supplies the label color.
        answerYesText.SetBinding(Label.TextColorProperty, new Binding("AnswerYes", BindingMode.OneWay,
            (IValueConverter)FindStaticResource("cnvCustomColor"), "darkGreen"));
        // cnvBold turns the same flag into the label's font attributes, so the chosen answer
        // stands out.
        answerYesText.SetBinding(Label.FontAttributesProperty, new Binding("AnswerYes", BindingMode.OneWay,
            (IValueConverter)FindStaticResource("cnvBold")));
        answerYesText.FontSize = Device.GetNamedSize(NamedSize.Title, answerYesText.GetType());
        answerYes.Children.Add(answerYesText);
        answers.Children.Add(answerYes);

        // Unlike the Yes answer, the AutomationId for No sits on the tappable container, not on
        // its label.
        var answerNo = new StackLayout
        {
            AutomationId = "AnswerNo",
            Margin = new Thickness(6),
            HorizontalOptions = LayoutOptions.Center,
        };
        answerNo.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.AnswerNoIsVisible", source: CarouselCriteriaView));
        var answerNoTap = new TapGestureRecognizer();
        answerNoTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.AnswerNoCommand", source: CarouselCriteriaView));
        answerNoTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        answerNo.GestureRecognizers.Add(answerNoTap);

        var answerNoText = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
        };
        answerNoText.SetBinding(Label.TextProperty, new Binding("BindingContext.Texts",
            converter: (IValueConverter)FindStaticResource("TextConverter"),
            converterParameter: "group:Mobile_Main;key:InspectionCheckListPage_No",
            source: CarouselCriteriaView));
        // Same color scheme as Yes, keyed to AnswerNo with "primary".
        answerNoText.SetBinding(Label.TextColorProperty, new Binding("AnswerNo", BindingMode.OneWay,
            (IValueConverter)FindStaticResource("cnvCustomColor"), "primary"));
        answerNoText.SetBinding(Label.FontAttributesProperty, new Binding("AnswerNo", BindingMode.OneWay,
            (IValueConverter)FindStaticResource("cnvBold")));
        answerNoText.FontSize = Device.GetNamedSize(NamedSize.Title, answerNoText.GetType());
        answerNo.Children.Add(answerNoText);
        answers.Children.Add(answerNo);

        var answerNotAssigned = new StackLayout
        {
            Margin = new Thickness(6),
            HorizontalOptions = LayoutOptions.Center,
        };
        answerNotAssigned.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.AnswerNotAssignedIsVisible", source: CarouselCriteriaView));
        var answerNotAssignedTap = new TapGestureRecognizer();
        answerNotAssignedTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.AnswerNotAssignedCommand", source: CarouselCriteriaView));
        answerNotAssignedTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        answerNotAssigned.GestureRecognizers.Add(answerNotAssignedTap);

        var answerNotAssignedText = new Label
        {
            AutomationId = "AnswerNotAssigned",
            HorizontalTextAlignment = TextAlignment.Center,
        };
        answerNotAssignedText.SetBinding(Label.TextProperty, new Binding("BindingContext.Texts",
            converter: (IValueConverter)FindStaticResource("TextConverter"),
            converterParameter: "group:Mobile_Main;key:InspectionCheckListPage_NotApplicable",
            source: CarouselCriteriaView));
        // Not-applicable uses the AnswerNotAssigned flag with "blue".
        answerNotAssignedText.SetBinding(Label.TextColorProperty, new Binding("AnswerNotAssigned", BindingMode.OneWay,
            (IValueConverter)FindStaticResource("cnvCustomColor"), "blue"));
        answerNotAssignedText.SetBinding(Label.FontAttributesProperty, new Binding("AnswerNotAssigned", BindingMode.OneWay,
            (IValueConverter)FindStaticResource("cnvBold")));
        answerNotAssignedText.FontSize = Device.GetNamedSize(NamedSize.Title, answerNotAssignedText.GetType());
        answerNotAssigned.Children.Add(answerNotAssignedText);
        answers.Children.Add(answerNotAssigned);

        root.Children.Add(answers);

        // Comment
        root.Children.Add(new Label
        {
            Text = "Comment",
        });

        // Editor.Text binds two-way by default, so typed text is written back to the criterion
        // item's Comment.
        commentEditor.SetBinding(Editor.TextProperty, new Binding("Comment"));
        // The editor is enabled only while the page view model's IsReadOnly is false, inverted by
        // cnvInverseBoolean.
        commentEditor.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.IsReadOnly", BindingMode.OneWay,
            (IValueConverter)FindStaticResource("cnvInverseBoolean"), source: CarouselCriteriaView));
        root.Children.Add(commentEditor);

        return root;
    }

    /// <summary>
    /// Resolves a resource key for code-built views. Page resources, including the merged converter
    /// dictionary, are checked first.
    /// </summary>
    private object FindStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
        {
            return value;
        }

        // Falls back to application resources; their indexer throws KeyNotFoundException when the
        // key is absent there too.
        return Application.Current.Resources[key];
    }
}
