/*
 * Builds the jobsite-change page's visual tree in code. The page shows a header for the view
 * model's current jobsite and its sync state, above a list of jobsites that shares its cell with a
 * loading indicator. InitializeComponent registers three fields in the page's name scope, fills
 * the page Resources with four converters, then fetches shared resources through
 * FindStaticResource. Each list row is built later by btl.LoadDataTemplate. It looks up resources
 * through the elements handed to it in parentValues, and it finds "jobsitesList" through the
 * page's name scope. The row then binds to that list's BindingContext to get the texts and the
 * change command.
 */
#pragma warning disable
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Converters;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages;

public partial class ChangeJobsitePage : TelvavikPathContentPage
{
	/// <summary>
	/// These three fields are the only elements registered by name; the item template relies on the
	/// "jobsitesList" registration through FindReference.
	/// </summary>
	private Label synchronizationInfoLabel;
	private Grid grid;
	private ExtendedCollectionView jobsitesList;

	public ChangeJobsitePage(PageViewModel pageViewModel) : base(pageViewModel)
	{
		InitializeComponent();
	}

	/// <summary>
	/// The page Resources dictionary is replaced here before any lookups, so FindStaticResource
	/// sees the four converters. IsLoadingData drives both children of grid, which share row 0,
	/// column 0. While it is true, the list is disabled and its opacity is set through
	/// cnvBoolToOpacity with parameter "0", and the busy indicator and loading label show over it.
	/// </summary>
	private void InitializeComponent()
	{
		synchronizationInfoLabel = new Label();
		grid = new Grid();
		jobsitesList = new ExtendedCollectionView();
		var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
		NameScope.SetNameScope(this, nameScope);
		nameScope.RegisterName("synchronizationInfoLabel", synchronizationInfoLabel);
		nameScope.RegisterName("grid", grid);
		nameScope.RegisterName("jobsitesList", jobsitesList);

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
			root = this,
			_scope0 = nameScope as NameScope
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

	/// <summary>
	/// The page Resources are searched first, then application resources. A key missing from both
	/// throws KeyNotFoundException, so construction fails. A value of the wrong type fails at the
	/// caller's cast.
	/// </summary>
	private object FindStaticResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		throw new KeyNotFoundException($"StaticResource not found for key {key}");
	}

	private sealed partial class btl
	{
		/// <summary>
		/// Holds the template, list, grid, pageGrid and page in that order; FindResource checks
		/// them in this order, so the page's converters are reached last among them.
		/// </summary>
		internal object[] parentValues;
		internal ChangeJobsitePage root;

		// The page's name scope (it holds "jobsitesList"); no other name scope encloses the
		// template here, so _scope15, _scope143, _scope147 and _scope165 stay null and are skipped.
		internal NameScope _scope0;
		internal NameScope _scope15;
		internal NameScope _scope143;
		internal NameScope _scope147;
		internal NameScope _scope165;

		/// <summary>
		/// The DataTemplate runs this for each row it creates, so every call builds a fresh tree.
		/// The row's BindingContext is the jobsite item, which is why plain paths like "Label" and
		/// "." refer to that item.
		/// </summary>
		internal object LoadDataTemplate()
		{
			var component = new StackLayout();
			// Gives each row its own empty name scope, separate from the page scope held in
			// _scope0.
			Microsoft.Maui.Controls.Internals.NameScope.SetNameScope(component, new Microsoft.Maui.Controls.Internals.NameScope());

			var RadBorder1 = new Telerik.Maui.Controls.RadBorder
			{
				BackgroundColor = (Color)FindResource("lighterGray"),
				CornerRadius = new Thickness(20d),
				Margin = new Thickness(10d)
			};

			var MainGrid = new Grid { Margin = new Thickness(10d) };
			MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			MainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			// Splits the width 3:1; for example, 400 units of grid width give 300 to the text
			// column and 100 to the button column.
			MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3d, GridUnitType.Star) });
			MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var syncStackLayout = new HorizontalStackLayout { Margin = new Thickness(0d, 0d, 0d, 6d) };

			var syncignButtonLabel = new ZalreTia.Forms.Controls.FontAwesomeButton
			{
				Margin = new Thickness(0d, 0d, 6d, 0d),
				Text = ZalreTia.ViewModel.Common.Icon.FA_circle
			};
			// The "." path passes the whole jobsite item to cnvSynchronizationColor, just as the
			// header passes CurrentJobsite.
			syncignButtonLabel.SetBinding(Button.TextColorProperty, new Binding(".", converter: (IValueConverter)FindResource("cnvSynchronizationColor")));
			syncignButtonLabel.SetBinding(VisualElement.BackgroundColorProperty, new Binding(".", converter: (IValueConverter)FindResource("cnvSynchronizationColor")));
			syncignButtonLabel.CornerRadius = 5;
			syncignButtonLabel.HeightRequest = 10d;
			syncignButtonLabel.WidthRequest = 10d;
			syncignButtonLabel.FontSize = 5d;
			syncignButtonLabel.IsEnabled = false;
			syncignButtonLabel.VerticalOptions = LayoutOptions.Center;
			syncStackLayout.Children.Add(syncignButtonLabel);

			var syncLabel = new Label();
			syncLabel.SetBinding(Label.TextProperty, new Binding("Label", BindingMode.OneWay));
			syncLabel.FontAttributes = FontAttributes.Bold;
			syncLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
			syncLabel.VerticalOptions = LayoutOptions.Center;
			syncStackLayout.Children.Add(syncLabel);
			MainGrid.Children.Add(syncStackLayout);

			var syncHistoryStackLayout = new HorizontalStackLayout { VerticalOptions = LayoutOptions.Start };
			Grid.SetRow(syncHistoryStackLayout, 1);

			var syncMessage1Label = new Label();
			var lastSyncConverter = (IValueConverter)FindResource("TextConverter");
			// The source is the list, because the row's own context is the item;
			// "BindingContext.Texts" reaches the page's view model through the list.
			syncMessage1Label.SetBinding(Label.TextProperty, new Binding("BindingContext.Texts", converter: lastSyncConverter, converterParameter: "group:Mobile_Main;key:ChangeJobsitePage_LastSyncOn", source: FindReference("jobsitesList")));
			syncMessage1Label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
			syncMessage1Label.HorizontalOptions = LayoutOptions.Center;
			syncMessage1Label.SetBinding(VisualElement.IsVisibleProperty, new Binding("LastSyncDateExists", BindingMode.OneWay));
			syncHistoryStackLayout.Children.Add(syncMessage1Label);

			var syncTimeLabel = new Label { Margin = new Thickness(3d, 0d, 0d, 0d) };
			syncTimeLabel.SetBinding(Label.TextProperty, new Binding("LastSyncDate", BindingMode.OneWay));
			syncTimeLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
			syncTimeLabel.HorizontalOptions = LayoutOptions.Center;
			syncTimeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("LastSyncDateExists", BindingMode.OneWay));
			syncHistoryStackLayout.Children.Add(syncTimeLabel);
			MainGrid.Children.Add(syncHistoryStackLayout);

			var syncMessage2Label = new Label();
			Grid.SetRow(syncMessage2Label, 2);
			Grid.SetColumn(syncMessage2Label, 0);
			syncMessage2Label.SetBinding(Label.TextProperty, new Binding("SynchronizationInfo", BindingMode.OneWay));
			syncMessage2Label.VerticalOptions = LayoutOptions.Fill;
			syncMessage2Label.HorizontalOptions = LayoutOptions.Fill;
			syncMessage2Label.VerticalTextAlignment = TextAlignment.Center;
			syncMessage2Label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
			syncMessage2Label.LineBreakMode = LineBreakMode.WordWrap;
			MainGrid.Children.Add(syncMessage2Label);

			var syncButton = new Telerik.Maui.Controls.RadButton();
			Grid.SetRow(syncButton, 0);
			// Spanning all three rows in column 1, with End alignment on both axes, puts the
			// button at the card's bottom-right corner.
			Grid.SetRowSpan(syncButton, 3);
			Grid.SetColumn(syncButton, 1);
			syncButton.Padding = new Thickness(0d);
			syncButton.Margin = new Thickness(0d, 0d, 10d, 0d);
			syncButton.HorizontalOptions = LayoutOptions.End;
			var chooseConverter = (IValueConverter)FindResource("TextConverter");
			syncButton.SetBinding(Button.TextProperty, new Binding("BindingContext.Texts", converter: chooseConverter, converterParameter: "group:Mobile_Main;key:ChangeJobsitePage_Choose", source: FindReference("jobsitesList")));
			syncButton.SetBinding(Button.FontSizeProperty, new Binding("ScreenSize", converter: (IValueConverter)FindResource("cnvFontSize"), converterParameter: "4"));
			syncButton.BackgroundColor = Colors.Transparent;
			syncButton.VerticalOptions = LayoutOptions.End;
			syncButton.TextColor = (Color)FindResource("primary");
			syncButton.BorderColor = (Color)FindResource("primary");
			syncButton.BorderThickness = new Thickness(0d, 0d, 0d, 1d);
			// The command comes from the page's view model through the list, and the parameter on
			// the next line is the row's item, so the command receives the chosen jobsite.
			syncButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.JobsitesChangeCommand", BindingMode.OneWay, source: FindReference("jobsitesList")));
			syncButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
			MainGrid.Children.Add(syncButton);

			RadBorder1.Content = MainGrid;
			component.Children.Add(RadBorder1);
			return component;
		}

		/// <summary>
		/// Works like the page's FindStaticResource but walks parentValues instead of the page's
		/// Resources alone. ResourceDictionary entries are also accepted, and application resources
		/// are the fallback.
		/// </summary>
		private object FindResource(string key)
		{
			if (parentValues != null)
			{
				foreach (var parent in parentValues)
				{
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue))
						return elementValue;
					if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var dictionaryValue))
						return dictionaryValue;
				}
			}

			var application = Application.Current;
			if (application != null && application.Resources != null && application.Resources.TryGetValue(key, out var applicationValue))
				return applicationValue;

			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}

		private object FindReference(string name)
		{
			// Scopes are tried from the end of the list toward _scope0, skipping nulls. The first
			// non-null match wins. A miss throws while the row is being created, not when the page
			// is built.
			foreach (var scope in new[] { _scope165, _scope147, _scope143, _scope15, _scope0 })
			{
				if (scope == null)
					continue;
				var value = ((Microsoft.Maui.Controls.Internals.INameScope)scope).FindByName(name);
				if (value != null)
					return value;
			}

			throw new KeyNotFoundException($"Can not find the object referenced by `{name}`");
		}
	}
}
