#pragma warning disable
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Converters;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages;

public partial class ChangeJobsitePage : TelvavikPathContentPage
{
	/// <summary>
	/// Builds the page in code; the converters must be in Resources before FindStaticResource runs,
	/// since page resources are searched before application resources.
	/// </summary>
	private void InitializeComponent()
	{
		synchronizationInfoLabel = new Label();
		grid = new Grid();
		jobsitesList = new ExtendedCollectionView();

		var fontSizeConverter = new HeightToFontSizeConverter();
		var synchronizationColorConverter = new SynchronizationColorConverter();
		var inverseBooleanConverter = new InverseBooleanConverter();
		var booleanToOpacityConverter = new BooleanToOpacityConverter();

		Resources = new ResourceDictionary
		{
			{ "cnvFontSize", fontSizeConverter },
			{ "cnvSynchronizationColor", synchronizationColorConverter },
			{ "cnvInverseBoolean", inverseBooleanConverter },
			{ "cnvBoolToOpacity", booleanToOpacityConverter }
		};

		var textConverter = (IValueConverter)FindStaticResource("TextConverter");
		var primaryColor = (Color)FindStaticResource("primary");
		var whiteColor = (Color)FindStaticResource("white");

		SetBinding(Page.TitleProperty, new Binding("Texts", converter: textConverter, converterParameter: "group:Mobile_Main;key:ChangeJobsitePage_ChangeJobsite"));

		var pageGrid = new Grid();
		pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

		// Header
		var headerGrid = new Grid();
		Grid.SetRow(headerGrid, 0);

		var headerBackground = new BoxView
		{
			BackgroundColor = primaryColor,
			Opacity = 0.75,
			VerticalOptions = LayoutOptions.Fill,
			HorizontalOptions = LayoutOptions.Fill
		};
		headerBackground.SetBinding(VisualElement.HeightRequestProperty, new Binding("ScreenSize", converter: fontSizeConverter, converterParameter: "23"));
		headerGrid.Children.Add(headerBackground);

		var headerStack = new VerticalStackLayout();

		var jobsiteIconButton = new FontAwesomeButton
		{
			Text = Icon.FA_warehouse,
			TextColor = whiteColor,
			BackgroundColor = Colors.Transparent
		};
		jobsiteIconButton.SetBinding(Button.CornerRadiusProperty, new Binding("ScreenSize", converter: fontSizeConverter, converterParameter: "8"));
		jobsiteIconButton.SetBinding(VisualElement.HeightRequestProperty, new Binding("ScreenSize", converter: fontSizeConverter, converterParameter: "16"));
		jobsiteIconButton.SetBinding(VisualElement.WidthRequestProperty, new Binding("ScreenSize", converter: fontSizeConverter, converterParameter: "16"));
		jobsiteIconButton.SetBinding(Button.FontSizeProperty, new Binding("ScreenSize", converter: fontSizeConverter, converterParameter: "8"));
		jobsiteIconButton.IsEnabled = false;
		jobsiteIconButton.HorizontalOptions = LayoutOptions.Center;
		headerStack.Children.Add(jobsiteIconButton);

		var jobsiteInfoGrid = new Grid
		{
			Margin = new Thickness(20, -20, 20, 0)
		};
		jobsiteInfoGrid.RowDefinitions.Add(new RowDefinition());
		jobsiteInfoGrid.RowDefinitions.Add(new RowDefinition());
		jobsiteInfoGrid.RowDefinitions.Add(new RowDefinition());

		var currentJobsiteStack = new HorizontalStackLayout
		{
			HorizontalOptions = LayoutOptions.Center
		};

		var synchronizationStateButton = new FontAwesomeButton
		{
			Margin = new Thickness(0, 0, 6, 0),
			Text = Icon.FA_circle
		};
		synchronizationStateButton.SetBinding(Button.TextColorProperty, new Binding("CurrentJobsite", converter: synchronizationColorConverter));
		synchronizationStateButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("CurrentJobsite", converter: synchronizationColorConverter));
		synchronizationStateButton.CornerRadius = 5;
		synchronizationStateButton.HeightRequest = 10;
		synchronizationStateButton.WidthRequest = 10;
		synchronizationStateButton.FontSize = 5;
		synchronizationStateButton.IsEnabled = false;
		synchronizationStateButton.VerticalOptions = LayoutOptions.Center;
		currentJobsiteStack.Children.Add(synchronizationStateButton);

		var currentJobsiteLabel = new Label
		{
			TextColor = whiteColor
		};
		currentJobsiteLabel.SetBinding(Label.FontSizeProperty, new Binding("ScreenSize", converter: fontSizeConverter, converterParameter: "2"));
		currentJobsiteLabel.SetBinding(Label.TextProperty, new Binding("CurrentJobsite.Label"));
		currentJobsiteLabel.VerticalTextAlignment = TextAlignment.Center;
		currentJobsiteLabel.HorizontalTextAlignment = TextAlignment.Center;
		currentJobsiteLabel.HorizontalOptions = LayoutOptions.Center;
		currentJobsiteStack.Children.Add(currentJobsiteLabel);
		jobsiteInfoGrid.Children.Add(currentJobsiteStack);

		var lastSyncStack = new HorizontalStackLayout
		{
			HorizontalOptions = LayoutOptions.Center,
			VerticalOptions = LayoutOptions.Start
		};
		Grid.SetRow(lastSyncStack, 1);

		var lastSyncCaptionLabel = new Label();
		lastSyncCaptionLabel.SetBinding(Label.TextProperty, new Binding("Texts", converter: textConverter, converterParameter: "group:Mobile_Main;key:ChangeJobsitePage_LastSyncOn"));
		lastSyncCaptionLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, lastSyncCaptionLabel.GetType());
		lastSyncCaptionLabel.HorizontalOptions = LayoutOptions.Center;
		lastSyncCaptionLabel.TextColor = whiteColor;
		lastSyncCaptionLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentJobsite.LastSyncDateExists", BindingMode.OneWay));
		lastSyncStack.Children.Add(lastSyncCaptionLabel);

		var lastSyncDateLabel = new Label
		{
			Margin = new Thickness(3, 0, 0, 0)
		};
		lastSyncDateLabel.SetBinding(Label.TextProperty, new Binding("CurrentJobsite.LastSyncDate", BindingMode.OneWay));
		lastSyncDateLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, lastSyncDateLabel.GetType());
		lastSyncDateLabel.HorizontalOptions = LayoutOptions.Center;
		lastSyncDateLabel.TextColor = whiteColor;
		lastSyncDateLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("CurrentJobsite.LastSyncDateExists", BindingMode.OneWay));
		lastSyncStack.Children.Add(lastSyncDateLabel);
		jobsiteInfoGrid.Children.Add(lastSyncStack);

		Grid.SetRow(synchronizationInfoLabel, 2);
		synchronizationInfoLabel.TextColor = whiteColor;
		synchronizationInfoLabel.HorizontalTextAlignment = TextAlignment.Center;
		synchronizationInfoLabel.HorizontalOptions = LayoutOptions.CenterAndExpand;
		synchronizationInfoLabel.SetBinding(Label.FontSizeProperty, new Binding("ScreenSize", converter: fontSizeConverter, converterParameter: "1.2"));
		synchronizationInfoLabel.SetBinding(Label.TextProperty, new Binding("CurrentJobsite.SynchronizationInfo"));
		jobsiteInfoGrid.Children.Add(synchronizationInfoLabel);

		headerStack.Children.Add(jobsiteInfoGrid);
		headerGrid.Children.Add(headerStack);
		pageGrid.Children.Add(headerGrid);

		// Jobsite list
		Grid.SetRow(grid, 1);
		grid.VerticalOptions = LayoutOptions.Fill;

		Grid.SetRow(jobsitesList, 0);
		Grid.SetColumn(jobsitesList, 0);
		jobsitesList.Margin = new Thickness(0, 10);
		jobsitesList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("ChangeJobsites"));
		jobsitesList.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsLoadingData", BindingMode.OneWay, inverseBooleanConverter));
		jobsitesList.SetBinding(VisualElement.OpacityProperty, new Binding("IsLoadingData", BindingMode.OneWay, booleanToOpacityConverter, "0"));

		var jobsiteTemplate = new DataTemplate();
		var jobsiteTemplateLoader = new btl
		{
			parentValues = new object[] { jobsiteTemplate, jobsitesList, grid, pageGrid, this },
			root = this
		};
		jobsiteTemplate.LoadTemplate = jobsiteTemplateLoader.LoadDataTemplate;
		jobsitesList.ItemTemplate = jobsiteTemplate;
		grid.Children.Add(jobsitesList);

		var loadingStack = new VerticalStackLayout
		{
			Margin = new Thickness(0, 100, 0, 0),
			HorizontalOptions = LayoutOptions.CenterAndExpand
		};
		Grid.SetRow(loadingStack, 0);
		Grid.SetColumn(loadingStack, 0);

		var busyIndicator = new BusyIndicator
		{
			AutomationId = "ActivityIndicator"
		};
		busyIndicator.SetBinding(BusyIndicator.IsBusyProperty, new Binding("IsLoadingData"));
		busyIndicator.AnimationContentColor = primaryColor;
		loadingStack.Children.Add(busyIndicator);

		var loadingLabel = new Label();
		loadingLabel.SetBinding(Label.TextProperty, new Binding("Texts", converter: textConverter, converterParameter: "group:Mobile_Main;key:ChangeJobsitePage_LoadingData"));
		loadingLabel.FontSize = Device.GetNamedSize(NamedSize.Small, loadingLabel.GetType());
		loadingLabel.TextColor = primaryColor;
		loadingLabel.HorizontalOptions = LayoutOptions.Center;
		loadingLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoadingData"));
		loadingStack.Children.Add(loadingLabel);

		grid.Children.Add(loadingStack);
		pageGrid.Children.Add(grid);

		Content = pageGrid;
	}

	private object FindStaticResource(string key)
	{
		// Lookup order: page first, then application; a missing key throws instead of returning
		// null.
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		throw new KeyNotFoundException($"StaticResource not found for key {key}");
	}
}
