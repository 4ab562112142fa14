/*
 * Shows the articles of a movement in a list whose rows are built in code rather than XAML. The
 * constructor loads the XAML, takes its view model from the service locator and installs
 * LoadDataTemplate as the row factory. Each row binds to its own item for number, weight, label,
 * quantity and the harmed state. Edit rights and the delete command come from the page view model,
 * reached through the list's BindingContext. GetStaticResource supplies the converters and
 * colours, looking in page resources and then application resources.
 */
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Converters;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Xaml;
using ZalreTia.ViewModel.Movement;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Telerik.Maui.Controls;

namespace ZalreTia.Forms.Pages.Movement;

/// <summary>List page for  Artiles</summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ArticleListPage : TelvavikPathContentPage
{
    /// <summary>Constructor for a new instance of ArticleListPage/// </summary>
  public ArticleListPage()
  {
    // Must run first, because it creates the articleList field that the template assignment below
    // uses.
    InitializeComponent();
    // The navigation service builds this page with no arguments, so the view model comes from the
    // service locator, as on the other movement pages.
    BindingContext = CommonServiceLocator.ServiceLocator.Current.GetInstance<ZalreTia.ViewModel.Movement.ArticleListPage.ArticleListPageViewModel>();
    // Rows are built by LoadDataTemplate, which binds the members of ArticleOfMovementViewModel.
    articleList.ItemTemplate = new DataTemplate(LoadDataTemplate);
  }

    /// <summary>
    /// The DataTemplate calls this to build a new control tree for a row. The row's BindingContext
    /// is then the item, so plain paths bind to item members.
    /// </summary>
    private object LoadDataTemplate()
    {
        Grid grid = new Grid {
            Margin = new Thickness(10, 0, 0, 0)
        };
        // The converter parameter "white" goes with IsHarmed, so the harmed state drives the row's
        // background through cnvPrimaryColor.
        grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvPrimaryColor"), "white"));
        // cnvBoolToOpacity receives "0.7" as its parameter, so the row's opacity also follows
        // IsHarmed.
        grid.SetBinding(VisualElement.OpacityProperty, new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvBoolToOpacity"), "0.7"));
        // The text column takes the remaining width. The quantity and delete columns size to their
        // content.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        // This inner grid has two rows. Row 0 holds the number with the weight, and row 1 holds
        // the label.
        Grid grid2 = new Grid {
            Padding = new Thickness(6)
        };
        Grid.SetColumn(grid2, 0);
        grid2.RowDefinitions.Add(new RowDefinition());
        grid2.RowDefinitions.Add(new RowDefinition());

        StackLayout stackLayout = new StackLayout {
            Orientation = StackOrientation.Horizontal
        };

        Label label = new Label {
            AutomationId = "ArticleNumber"
        };
        label.SetBinding(Label.TextProperty, new Binding("Number", BindingMode.OneWay));
        label.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvItalicFont")));
        label.VerticalOptions = LayoutOptions.Center;
        stackLayout.Children.Add(label);

        FontAwesomeLabel weightIcon = new FontAwesomeLabel {
            IconAwesomeTag = Icon.FA_weight,
            Margin = new Thickness(10, 0, 0, 0),
            TextColor = (Color)GetStaticResource("disabled"),
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            FontSize = 14
        };
        stackLayout.Children.Add(weightIcon);

        DecimalLabel weightLabel = new DecimalLabel {
            AutomationId = "CalculatedWeightLabel",
            Margin = new Thickness(2, 0, 0, 0)
        };
        weightLabel.SetBinding(DecimalLabel.TextProperty, new Binding("CalculatedWeightToDisplay", BindingMode.OneWay));
        weightLabel.TextColor = (Color)GetStaticResource("disabled");
        // Micro gives the weight a smaller font than the article number.
        weightLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(DecimalLabel));
        weightLabel.Format = "N3";
        weightLabel.VerticalOptions = LayoutOptions.Center;
        stackLayout.Children.Add(weightLabel);

        grid2.Children.Add(stackLayout);

        // The label can wrap onto several lines, and the auto-height row grows to fit it.
        Label articleLabel = new Label {
            AutomationId = "ArticleLabel"
        };
        Grid.SetRow(articleLabel, 1);
        articleLabel.SetBinding(Label.TextProperty, new Binding("Label", BindingMode.OneWay));
        articleLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvItalicFont")));
        articleLabel.VerticalOptions = LayoutOptions.Center;
        articleLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
        articleLabel.LineBreakMode = LineBreakMode.WordWrap;
        grid2.Children.Add(articleLabel);

        grid.Children.Add(grid2);

        // Minimum 0 and step 1 keep the quantity from going negative. SetZeroIfEmpty is set so a
        // cleared field counts as zero.
        CustomRadNumericInput quantityInput = new CustomRadNumericInput {
            Step = 1,
            Minimum = 0,
            SetZeroIfEmpty = true,
            Margin = new Thickness(10)
        };
        Grid.SetColumn(quantityInput, 1);
        // TwoWay writes the edited quantity back into the item's Quantity.
        quantityInput.SetBinding(RadNumericInput.ValueProperty, new Binding("Quantity", BindingMode.TwoWay));
        // IsEditable belongs to the page view model, not to the row item, so the binding uses
        // articleList as its source.
        quantityInput.SetBinding(VisualElement.IsEnabledProperty, new Binding("BindingContext.IsEditable", source: articleList));
        quantityInput.AutomationId = "QuantityValue";
        grid.Children.Add(quantityInput);

        FontAwesomeLabel fontAwesomeLabel = new FontAwesomeLabel {
            AutomationId = "RemoveArticleButton",
            IconAwesomeTag = Icon.FA_trash_alt
        };
        Grid.SetColumn(fontAwesomeLabel, 2);
        // Binds to IsNotHarmed, the opposite flag from the row background, and sends it through
        // the same converter.
        fontAwesomeLabel.SetBinding(Label.TextColorProperty, new Binding("IsNotHarmed", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvPrimaryColor"), "white"));
        fontAwesomeLabel.VerticalOptions = LayoutOptions.Center;
        fontAwesomeLabel.VerticalTextAlignment = TextAlignment.Center;
        fontAwesomeLabel.HorizontalTextAlignment = TextAlignment.Center;
        fontAwesomeLabel.HeightRequest = 45;
        fontAwesomeLabel.WidthRequest = 45;
        fontAwesomeLabel.FontSize = 20;
        fontAwesomeLabel.Margin = new Thickness(10);
        fontAwesomeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsEditable", source: articleList));
        // The command is taken from the page view model, so every row shares one
        // ArticleDeleteCommand.
        fontAwesomeLabel.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.ArticleDeleteCommand", BindingMode.OneWay, source: articleList));
        // The path "." passes the row item itself as the parameter, which tells the command which
        // article to act on.
        fontAwesomeLabel.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
        grid.Children.Add(fontAwesomeLabel);

        return grid;
    }

    /// <summary>
    /// Page resources win over application resources for the same key. The method returns null when
    /// neither holds the key, and the callers' casts pass that null on.
    /// </summary>
    private object GetStaticResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out object value))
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
