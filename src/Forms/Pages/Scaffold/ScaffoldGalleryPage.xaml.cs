/*
 * Builds the scaffold photo page in code: a header strip that toggles ShowUploaded, an
 * ImageGallery bound to Scaffolds with a header per scaffold group, a floating add menu over a
 * dimming overlay, and a loading layer on top. Controls bind to properties and commands on the
 * inherited binding context. The converters are put in Resources before any lookup uses them, and
 * lookups try the page dictionary before the application's. The group header template reaches
 * page-level commands through the Gallery field, because its own binding context is the scaffold
 * item.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Converters;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using static ZalreTia.Forms.Pages.Custom.TelvavikPathContentPage;

namespace ZalreTia.Forms.Pages.Scaffold;

public partial class ScaffoldGalleryPage : TelvavikPathContentPage
	{
	/// <summary>
	/// Created and named in InitializeComponent, and used as the binding source inside the group
	/// header template, so it must exist before any header is built.
	/// </summary>
	private ImageGallery Gallery;

	/// <summary>
	/// The view model goes to the base page, which sets it as the binding context.
	/// </summary>
	public ScaffoldGalleryPage(PageViewModel pageViewModel) : base(pageViewModel)
		{
		InitializeComponent();
		}

	/// <summary>
	/// Resources is replaced with the three converters before StaticResource first runs. Colour
	/// keys such as white or primary are not local, so they come from the application. The root
	/// grid stacks the content and loading layers in one cell, so the loading layer sits on top
	/// while the content is disabled. The add menu's bounds (1, 1, -1, -1) with proportional
	/// position pin it bottom-right at its own size.
	/// </summary>
	private void InitializeComponent()
		{
		Gallery = new ImageGallery { StyleId = "Gallery" };
		INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
		NameScope.SetNameScope(this, nameScope);
		nameScope.RegisterName("Gallery", Gallery);

		Resources = new ResourceDictionary
			{
			{ "cnvBoolToOpacity", new BooleanToOpacityConverter() },
			{ "cnvPrimaryColor", new PrimaryColorConverter() },
			{ "cnvInverseBoolean", new InverseBooleanConverter() }
			};
		var inverseBoolean = (IValueConverter)StaticResource("cnvInverseBoolean");

		SetBinding(TitleProperty, TextBinding("group:Mobile_Picture;key:ScaffoldGalleryPage_ScaffoldsPhotos"));
		AutomationId = "ScaffoldGalleryPage";

		var expandItem = new CustomToolBarItem { Order = ToolbarItemOrder.Primary, Glyph = Icon.FA_angles_down };
		expandItem.SetBinding(MenuItem.CommandProperty, new Binding("ExpandAllCommand", BindingMode.OneWay));
		expandItem.SetBinding(MenuItem.TextProperty, TextBinding("group:Mobile_Picture;key:ScaffoldGalleryPage_Expand"));
		ToolbarItems.Add(expandItem);

		var collapseItem = new CustomToolBarItem { Order = ToolbarItemOrder.Primary, Glyph = Icon.FA_angles_up };
		collapseItem.SetBinding(MenuItem.CommandProperty, new Binding("CollapseAllCommand", BindingMode.OneWay));
		collapseItem.SetBinding(MenuItem.TextProperty, TextBinding("group:Mobile_Picture;key:ScaffoldGalleryPage_Collapse"));
		ToolbarItems.Add(collapseItem);

		// Header strip that toggles the uploaded pictures
		var visibleIcon = new FontAwesomeLabel
			{
			FontSize = 30,
			Margin = new Thickness(10, 0),
			VerticalTextAlignment = TextAlignment.Center,
			TextColor = (Color)StaticResource("white")
			};
		visibleIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_visible);
		visibleIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowUploaded", BindingMode.OneWay));
		visibleIcon.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("ShowUploadedCommand", BindingMode.OneWay));

		var hiddenIcon = new FontAwesomeLabel
			{
			FontSize = 30,
			Margin = new Thickness(10, 0),
			VerticalTextAlignment = TextAlignment.Center,
			TextColor = (Color)StaticResource("white")
			};
		hiddenIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_hidden);
		hiddenIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowUploaded", BindingMode.OneWay, inverseBoolean));
		hiddenIcon.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("ShowUploadedCommand", BindingMode.OneWay));

		var visibleLabel = new Label
			{
			VerticalOptions = LayoutOptions.Center,
			TextColor = Colors.White,
			AutomationId = "UploadedImagesAreVisible"
			};
		visibleLabel.SetBinding(Label.TextProperty, TextBinding("group:Mobile_Picture;key:ScaffoldGalleryPage_UploadedImagesAreVisible"));
		visibleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowUploaded", BindingMode.OneWay));

		var hiddenLabel = new Label
			{
			VerticalOptions = LayoutOptions.Center,
			TextColor = Colors.White,
			AutomationId = "UploadedImagesAreHidden"
			};
		hiddenLabel.SetBinding(Label.TextProperty, TextBinding("group:Mobile_Picture;key:ScaffoldGalleryPage_UploadedImagesAreHidden"));
		hiddenLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowUploaded", BindingMode.OneWay, inverseBoolean));

		var showUploadedTap = new TapGestureRecognizer();
		showUploadedTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShowUploadedCommand", BindingMode.OneWay));

		var showUploadedButton = new StackLayout
			{
			AutomationId = "ShowUploadedButton",
			Orientation = StackOrientation.Horizontal,
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			Margin = new Thickness(20)
			};
		showUploadedButton.GestureRecognizers.Add(showUploadedTap);
		showUploadedButton.Children.Add(visibleIcon);
		showUploadedButton.Children.Add(hiddenIcon);
		showUploadedButton.Children.Add(visibleLabel);
		showUploadedButton.Children.Add(hiddenLabel);

		var headerBackground = new StackLayout { Opacity = 0.6, IsClippedToBounds = false };
		Grid.SetRow(headerBackground, 0);
		Grid.SetColumn(headerBackground, 0);
		headerBackground.SetBinding(VisualElement.BackgroundColorProperty,
			new Binding("ShowUploaded", converter: (IValueConverter)StaticResource("cnvPrimaryColor")));
		headerBackground.Children.Add(showUploadedButton);

		var headerButton = new FlatButton { BackgroundColor = Colors.Transparent };
		Grid.SetRow(headerButton, 0);
		Grid.SetColumn(headerButton, 0);
		headerButton.SetBinding(Button.CommandProperty, new Binding("ShowUploadedCommand", BindingMode.OneWay));

		var header = new Grid();
		Grid.SetRow(header, 0);
		header.Children.Add(headerBackground);
		header.Children.Add(headerButton);

		// Picture gallery
		Grid.SetRow(Gallery, 1);
		Gallery.SetBinding(ImageGallery.ItemsSourceProperty, new Binding("Scaffolds"));
		Gallery.SetBinding(ImageGallery.HideUploadedProperty, new Binding("ShowUploaded", converter: inverseBoolean));
		Gallery.SetBinding(ImageGallery.HeaderTappedCommandProperty, new Binding("HeaderTappedCommand"));
		Gallery.SetBinding(ImageGallery.OpenPictureCommandProperty, new Binding("OpenPictureCommand"));
		Gallery.SetBinding(ImageGallery.LongPressingPictureCommandProperty, new Binding("DeletePictureCommand"));
		Gallery.SetBinding(ImageGallery.ScrollToItemProperty, new Binding("ScrollToItem"));
		Gallery.SetValue(ImageGallery.GroupHeaderTemplateProperty, CreateScaffoldTemplate());

		var mainGrid = new Grid();
		AbsoluteLayout.SetLayoutBounds(mainGrid, new Rect(0, 0, 1, 1));
		AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);
		mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
		mainGrid.Children.Add(header);
		mainGrid.Children.Add(Gallery);

		// Overlay shown while the add menu is open
		var overlay = new BoxView { BackgroundColor = (Color)StaticResource("disabled"), Opacity = 0.5 };
		AbsoluteLayout.SetLayoutBounds(overlay, new Rect(0, 0, 1, 1));
		AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
		overlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("AddMenuIsExpanded"));

		// Add menu
		var barcodeButton = CreateMenuButton("BarcodeScan", Icon.FA_barcode, "gray", "BarcodeScanCommand");
		barcodeButton.Margin = new Thickness(0, 5);
		barcodeButton.SetBinding(FontAwesomeButton.IsCollapsedProperty, new Binding("AddMenuIsExpanded", converter: inverseBoolean));

		var addScaffoldButton = CreateMenuButton("AddScaffold", Icon.FA_search, "gray", "AddScaffoldCommand");
		addScaffoldButton.Margin = new Thickness(0, 5);
		addScaffoldButton.SetBinding(FontAwesomeButton.IsCollapsedProperty, new Binding("AddMenuIsExpanded", converter: inverseBoolean));

		var addButton = CreateMenuButton("AddButton", Icon.FA_plus, "primary", "AddCommand");
		addButton.HorizontalOptions = LayoutOptions.End;
		addButton.Margin = new Thickness(0, 5, 0, 0);
		addButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("AddMenuIsExpanded", converter: inverseBoolean));

		var hideAddButton = CreateMenuButton("HideAddButton", Icon.FA_Solid_times, "primary", "AddCommand");
		hideAddButton.HorizontalOptions = LayoutOptions.End;
		hideAddButton.Margin = new Thickness(0, 5, 0, 0);
		hideAddButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("AddMenuIsExpanded"));

		var addMenu = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(20) };
		AbsoluteLayout.SetLayoutBounds(addMenu, new Rect(1, 1, -1, -1));
		AbsoluteLayout.SetLayoutFlags(addMenu, AbsoluteLayoutFlags.PositionProportional);
		addMenu.Children.Add(barcodeButton);
		addMenu.Children.Add(addScaffoldButton);
		addMenu.Children.Add(addButton);
		addMenu.Children.Add(hideAddButton);

		var contentLayout = new AbsoluteLayout();
		Grid.SetRow(contentLayout, 0);
		Grid.SetColumn(contentLayout, 0);
		contentLayout.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsLoadingData", BindingMode.OneWay, inverseBoolean));
		contentLayout.SetBinding(VisualElement.OpacityProperty,
			new Binding("IsLoadingData", BindingMode.OneWay, (IValueConverter)StaticResource("cnvBoolToOpacity"), "0.3"));
		contentLayout.Children.Add(mainGrid);
		contentLayout.Children.Add(overlay);
		contentLayout.Children.Add(addMenu);

		// Loading indicator
		var activityIndicator = new ActivityIndicator
			{
			IsRunning = true,
			Color = (Color)StaticResource("primary"),
			HeightRequest = 20,
			AutomationId = "ActivityIndicator"
			};

		var loadingLabel = new Label
			{
			FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
			HorizontalOptions = LayoutOptions.Center,
			TextColor = (Color)StaticResource("primary")
			};
		loadingLabel.SetBinding(Label.TextProperty, TextBinding("group:Mobile_TimeRecording;key:WorkPackagePage_LoadingData"));

		var loadingLayout = new StackLayout
			{
			HorizontalOptions = LayoutOptions.CenterAndExpand,
			VerticalOptions = LayoutOptions.CenterAndExpand
			};
		Grid.SetRow(loadingLayout, 0);
		Grid.SetColumn(loadingLayout, 0);
		loadingLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLoadingData"));
		loadingLayout.Children.Add(activityIndicator);
		loadingLayout.Children.Add(loadingLabel);

		var rootGrid = new Grid();
		rootGrid.Children.Add(contentLayout);
		rootGrid.Children.Add(loadingLayout);

		Content = rootGrid;
		}

	/// <summary>
	/// Size 60 with corner radius 30 makes the button round. The add and hide buttons both bind
	/// AddCommand and swap visibility on AddMenuIsExpanded, so one command opens and closes the
	/// menu.
	/// </summary>
	private FontAwesomeButton CreateMenuButton(string automationId, string glyph, string backgroundKey, string commandPath)
		{
		var button = new FontAwesomeButton
			{
			AutomationId = automationId,
			Text = glyph,
			TextColor = (Color)StaticResource("white"),
			BackgroundColor = (Color)StaticResource(backgroundKey),
			CornerRadius = 30,
			FontSize = 30,
			HeightRequest = 60,
			WidthRequest = 60
			};
		button.SetBinding(Button.CommandProperty, new Binding(commandPath, BindingMode.OneWay));
		return button;
		}

	private Binding TextBinding(string parameter)
		{
		// TextConverter is not in the page dictionary, so it resolves from the application; the
		// group and key string goes to it as converter parameter.
		return new Binding("Texts", converter: (IValueConverter)StaticResource("TextConverter"), converterParameter: parameter);
		}

	/// <summary>
	/// Returns null when neither dictionary has the key or there is no current application.
	/// </summary>
	private object StaticResource(string key)
		{
		if (Resources.TryGetValue(key, out object value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
		}

	private object FindResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out var value))
			return value;
		// Unlike StaticResource, a key missing from both dictionaries is not turned into null,
		// since the dictionary indexer throws for an unknown key.
		return Application.Current.Resources[key];
	}

	private DataTemplate CreateScaffoldTemplate()
	{
		// Each header gets its own grid and name scope, so ProjectLabel and AreaLabel can be
		// registered once per header without clashing.
		return new DataTemplate(() =>
		{
			var grid = new Grid
			{
				BackgroundColor = (Color)FindResource("lighterGray")
			};
			var nameScope = new NameScope();
			NameScope.SetNameScope(grid, nameScope);
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var infoLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 4)
			};
			infoLayout.SetBinding(VisualElement.OpacityProperty,
				new Binding("HasNoImages", BindingMode.OneWay, (IValueConverter)FindResource("cnvBoolToOpacity"), "0.4"));

			var headerLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(10, 0, 10, 0)
			};

			var scaffoldLabel = new Label
			{
				AutomationId = "GalleryScaffoldId"
			};
			scaffoldLabel.SetBinding(Label.TextColorProperty,
				new Binding("HasImages", converter: (IValueConverter)FindResource("cnvPrimaryColor")));
			scaffoldLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
			scaffoldLabel.FontAttributes = FontAttributes.Bold;
			scaffoldLabel.SetBinding(Label.TextProperty, new Binding("Label"));
			headerLayout.Children.Add(scaffoldLabel);

			var projectLabel = new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				Margin = new Thickness(2, 2, 2, 0),
				LineBreakMode = LineBreakMode.TailTruncation
			};
			projectLabel.SetBinding(Label.TextProperty, new Binding("ProjectName", BindingMode.OneWay));
			((INameScope)nameScope).RegisterName("ProjectLabel", projectLabel);
			// StyleId starts as null, so this sets it.
			projectLabel.StyleId ??= "ProjectLabel";
			headerLayout.Children.Add(projectLabel);

			var areaLabel = new Label
			{
				VerticalOptions = LayoutOptions.CenterAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				Margin = new Thickness(2, 2, 2, 0),
				LineBreakMode = LineBreakMode.TailTruncation
			};
			areaLabel.SetBinding(Label.TextProperty, new Binding("AreaName", BindingMode.OneWay));
			((INameScope)nameScope).RegisterName("AreaLabel", areaLabel);
			areaLabel.StyleId ??= "AreaLabel";
			headerLayout.Children.Add(areaLabel);

			infoLayout.Children.Add(headerLayout);

			var descriptionLabel = new Label
			{
				Margin = new Thickness(10, 0, 10, 0)
			};
			descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
			descriptionLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
			descriptionLabel.LineBreakMode = LineBreakMode.WordWrap;
			infoLayout.Children.Add(descriptionLabel);

			// With no column set, infoLayout takes the star column 0 and the action icons take the
			// auto column 1.
			grid.Children.Add(infoLayout);

			var actionLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.End,
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(10, 0, 10, 0)
			};
			Grid.SetColumn(actionLayout, 1);

			FontAwesomeLabel CreateActionIcon(string automationId, string icon, string colorKey, string commandPath)
			{
				var actionIcon = new FontAwesomeLabel
				{
					AutomationId = automationId,
					HeightRequest = 45,
					WidthRequest = 45,
					Margin = new Thickness(10),
					FontSize = 20,
					VerticalTextAlignment = TextAlignment.Center,
					HorizontalTextAlignment = TextAlignment.Center
				};
				actionIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, icon);
				actionIcon.TextColor = (Color)FindResource(colorKey);
				// The path goes through the gallery's binding context, which is the page view
				// model, while the parameter "." passes the scaffold item of this header.
				actionIcon.SetBinding(FontAwesomeLabel.CommandProperty,
					new Binding(commandPath, BindingMode.OneWay, source: Gallery));
				actionIcon.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
				return actionIcon;
			}

			actionLayout.Children.Add(CreateActionIcon("AddPhoto", Icon.FA_image, "gray", "BindingContext.UseGalleryCommand"));
			actionLayout.Children.Add(CreateActionIcon("TakePhoto", Icon.FA_camera_alt, "gray", "BindingContext.UseCameraCommand"));
			actionLayout.Children.Add(CreateActionIcon("RemoveGalleryScaffold", Icon.FA_trash_alt, "primary", "BindingContext.RemoveAllScaffoldPicturesCommand"));

			grid.Children.Add(actionLayout);
			return grid;
		});
	}
	}
