/*
 * Builds the piece-work accessory page. The upper grid row holds a bound list of accessories with
 * a floating action menu laid over it, and the lower row holds a tab switcher. The constructor
 * hands the view model to the base page and then runs InitializeComponent, which fills the page's
 * resource dictionary before any lookup through ResolveStaticResource. Each list row is created by
 * the nested loader's LoadDataTemplate. It finds converters through FindResource and reaches the
 * page-level view model through the "accessoryList" collection view, which FindReference returns.
 */
#pragma warning disable
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Converters;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.ViewModel.Common;
using Telerik.Maui.Controls;

namespace ZalreTia.Forms.Pages.LEM.PieceWork
{
	public partial class PieceWorkListPage : global::ZalreTia.Forms.Pages.Custom.TelvavikPathContentPage
	{
		/// <summary>
		/// Registered as "accessoryList" in the page name scope, so item rows can bind through it
		/// to the page's view model.
		/// </summary>
		private ExtendedCollectionView accessoryList;

		public PieceWorkListPage(PageViewModel pageViewModel) : base(pageViewModel)
		{
			// Builds the whole visual tree, so Content and accessoryList stay unset until it
			// returns.
			InitializeComponent();
		}

		/// <summary>
		/// Resources is replaced before the first ResolveStaticResource call because the cnv…
		/// converters live only in that dictionary. Assigning it later would send those lookups to
		/// the application dictionary, which throws if the key is absent there. When
		/// FABMenuIsExpanded is false, the three action buttons collapse and the plus icon shows.
		/// When it is true, the half-opaque overlay and the close icon show instead. Both icons
		/// fire PieceWorkManageCommand, and the whole icon pair is hidden while IsReadOnly is true.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
		[global::System.Diagnostics.CodeAnalysis.MemberNotNull("accessoryList")]
		private void InitializeComponent()
		{
			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);

			var accessoryCollection = new ExtendedCollectionView();
			nameScope.RegisterName("accessoryList", accessoryCollection);
			if (accessoryCollection.StyleId == null)
				accessoryCollection.StyleId = "accessoryList";
			accessoryList = accessoryCollection;

			var rootGrid = new Grid();
			var contentLayout = new AbsoluteLayout();

			Resources = new ResourceDictionary {{"cnvInverseBoolean", new InverseBooleanConverter ()}, {"cnvPrimaryColor", new PrimaryColorConverter ()}, {"cnvBoolToOpacity", new BooleanToOpacityConverter ()}, {"cnvCustomColorToDisabled", new CustomColorToDisabledConverter ()}, {"cnvItalicFont", new ItalicFontConverter ()}};

			SetBinding(Page.TitleProperty, new Binding("Texts", converter: (IValueConverter)ResolveStaticResource("TextConverter"), converterParameter: "group:Mobile_Main;key:PieceWorkListPage_Title"));
			AutomationId = "PieceWorkListPage";

			rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			accessoryCollection.AutomationId = "AccessoryList";
			AbsoluteLayout.SetLayoutBounds(accessoryCollection, new Rect(0.0, 0.0, 1.0, 1.0));
			AbsoluteLayout.SetLayoutFlags(accessoryCollection, AbsoluteLayoutFlags.All);
			accessoryCollection.SetBinding(ItemsView.ItemsSourceProperty, new Binding("AccessoryList"));
			accessoryCollection.SetBinding(ItemsView.EmptyViewProperty, new Binding("Texts", converter: (IValueConverter)ResolveStaticResource("TextConverter"), converterParameter: "group:Mobile_Main;key:PieceWorkListPage_NoAccessoryAssignedYet"));

			var itemTemplateLoader = new SourceGen_LoadDataTemplate_Case19Controls_sg54sg();
			itemTemplateLoader.parentValues = new object[] { accessoryCollection, contentLayout, rootGrid, this };
			itemTemplateLoader.root = this;
			itemTemplateLoader._scope0 = nameScope;
			accessoryCollection.ItemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);

			var footerMargin = new OnPlatform<Thickness>();
			footerMargin.Platforms.Add(new On { Platform = new List<string> { "iOS" }, Value = new Thickness(0, 40) });
			footerMargin.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = new Thickness(0, 30) });
			var footerContent = new ContentView { Margin = (Thickness)footerMargin, Content = new Label() };
			var footer = new StackLayout();
			footer.Children.Add(footerContent);
			accessoryCollection.Footer = footer;
			contentLayout.Children.Add(accessoryCollection);

			var overlay = new StackLayout();
			AbsoluteLayout.SetLayoutBounds(overlay, new Rect(0.0, 0.0, 1.0, 1.0));
			AbsoluteLayout.SetLayoutFlags(overlay, AbsoluteLayoutFlags.All);
			overlay.BackgroundColor = (Color)ResolveStaticResource("disabled");
			overlay.Opacity = 0.5;
			overlay.SetBinding(VisualElement.IsVisibleProperty, new Binding("FABMenuIsExpanded"));
			contentLayout.Children.Add(overlay);

			var fabMenu = new StackLayout { Orientation = StackOrientation.Vertical, Padding = new Thickness(20) };
			AbsoluteLayout.SetLayoutBounds(fabMenu, new Rect(1.0, 1.0, -1.0, -1.0));
			AbsoluteLayout.SetLayoutFlags(fabMenu, AbsoluteLayoutFlags.PositionProportional);

			var useCountSheetRow = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.EndAndExpand };
			var useCountSheetButton = new CustomRadButton { AutomationId = "UseCountSheet", Margin = new Thickness(0, 5) };
			useCountSheetButton.SetBinding(Button.TextProperty, new Binding("Texts", converter: (IValueConverter)ResolveStaticResource("TextConverter"), converterParameter: "group:Mobile_Main;key:PieceWorkListPage_UseCountSheet"));
			useCountSheetButton.SetValue(Button.CornerRadiusProperty, 20);
			useCountSheetButton.HeightRequest = 40.0;
			useCountSheetButton.SetValue(Button.FontSizeProperty, Device.GetNamedSize(NamedSize.Body, useCountSheetButton.GetType()));
			useCountSheetButton.SetValue(Telerik.Maui.Controls.RadButton.VerticalContentAlignmentProperty, TextAlignment.Center);
			useCountSheetButton.VerticalOptions = LayoutOptions.Center;
			useCountSheetButton.TextColor = (Color)ResolveStaticResource("white");
			useCountSheetButton.BackgroundColor = (Color)ResolveStaticResource("gray");
			useCountSheetButton.SetBinding(CustomRadButton.IsCollapsedProperty, new Binding("FABMenuIsExpanded", converter: (IValueConverter)ResolveStaticResource("cnvInverseBoolean")));
			useCountSheetButton.SetBinding(Button.CommandProperty, new Binding("UseCountSheetCommand", BindingMode.TwoWay));
			useCountSheetRow.Children.Add(useCountSheetButton);
			fabMenu.Children.Add(useCountSheetRow);

			var materialBookingRow = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.EndAndExpand };
			var useMaterialBookingButton = new CustomRadButton { AutomationId = "UseMaterialBooking", Margin = new Thickness(0, 5) };
			useMaterialBookingButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUseMaterialBookingVisible"));
			useMaterialBookingButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("MaterialBookingIsApplied", converter: (IValueConverter)ResolveStaticResource("cnvInverseBoolean")));
			useMaterialBookingButton.SetBinding(Button.TextProperty, new Binding("Texts", converter: (IValueConverter)ResolveStaticResource("TextConverter"), converterParameter: "group:Mobile_Main;key:PieceWorkListPage_UseMaterialBooking"));
			useMaterialBookingButton.SetValue(Button.CornerRadiusProperty, 20);
			useMaterialBookingButton.HeightRequest = 40.0;
			useMaterialBookingButton.SetValue(Button.FontSizeProperty, Device.GetNamedSize(NamedSize.Body, useMaterialBookingButton.GetType()));
			useMaterialBookingButton.TextColor = (Color)ResolveStaticResource("white");
			useMaterialBookingButton.SetBinding(VisualElement.BackgroundColorProperty, new Binding("MaterialBookingIsNotApplied", converter: (IValueConverter)ResolveStaticResource("cnvCustomColorToDisabled"), converterParameter: "gray"));
			useMaterialBookingButton.SetBinding(CustomRadButton.IsCollapsedProperty, new Binding("FABMenuIsExpanded", converter: (IValueConverter)ResolveStaticResource("cnvInverseBoolean")));
			useMaterialBookingButton.SetBinding(Button.CommandProperty, new Binding("UseMaterialBookingCommand", BindingMode.TwoWay));
			materialBookingRow.Children.Add(useMaterialBookingButton);
			fabMenu.Children.Add(materialBookingRow);

			var addAccessoryRow = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.EndAndExpand };
			var addAccessoryButton = new CustomRadButton { AutomationId = "AddAccessory", Margin = new Thickness(0, 5) };
			addAccessoryButton.SetBinding(Button.TextProperty, new Binding("Texts", converter: (IValueConverter)ResolveStaticResource("TextConverter"), converterParameter: "group:Mobile_Main;key:PieceWorkListPage_AddAccessory"));
			addAccessoryButton.TextColor = (Color)ResolveStaticResource("white");
			addAccessoryButton.BackgroundColor = (Color)ResolveStaticResource("gray");
			addAccessoryButton.SetValue(Button.CornerRadiusProperty, 20);
			addAccessoryButton.HeightRequest = 40.0;
			addAccessoryButton.SetValue(Button.FontSizeProperty, Device.GetNamedSize(NamedSize.Body, addAccessoryButton.GetType()));
			addAccessoryButton.SetBinding(CustomRadButton.IsCollapsedProperty, new Binding("FABMenuIsExpanded", converter: (IValueConverter)ResolveStaticResource("cnvInverseBoolean")));
			addAccessoryButton.SetBinding(Button.CommandProperty, new Binding("AddAccessoryCommand", BindingMode.TwoWay));
			addAccessoryRow.Children.Add(addAccessoryButton);
			fabMenu.Children.Add(addAccessoryRow);

			var toggleButtons = new StackLayout();
			toggleButtons.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", converter: (IValueConverter)ResolveStaticResource("cnvInverseBoolean")));
			toggleButtons.HorizontalOptions = LayoutOptions.EndAndExpand;

			var addButton = new FontAwesomeButton { AutomationId = "AddButton" };
			addButton.SetValue(Button.TextProperty, global::ZalreTia.ViewModel.Common.Icon.FA_plus);
			addButton.TextColor = (Color)ResolveStaticResource("white");
			addButton.BackgroundColor = (Color)ResolveStaticResource("primary");
			addButton.HorizontalOptions = LayoutOptions.End;
			addButton.Margin = new Thickness(0, 5, 0, 0);
			addButton.SetValue(Button.CornerRadiusProperty, 30);
			addButton.HeightRequest = 60.0;
			addButton.WidthRequest = 60.0;
			addButton.SetValue(Button.FontSizeProperty, 30.0);
			addButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("FABMenuIsExpanded", converter: (IValueConverter)ResolveStaticResource("cnvInverseBoolean")));
			addButton.SetBinding(Button.CommandProperty, new Binding("PieceWorkManageCommand", BindingMode.TwoWay));
			toggleButtons.Children.Add(addButton);

			var hideAddButton = new FontAwesomeButton { AutomationId = "HideAddButton" };
			hideAddButton.SetValue(Button.TextProperty, global::ZalreTia.ViewModel.Common.Icon.FA_Solid_times);
			hideAddButton.TextColor = (Color)ResolveStaticResource("white");
			hideAddButton.BackgroundColor = (Color)ResolveStaticResource("primary");
			hideAddButton.HorizontalOptions = LayoutOptions.End;
			hideAddButton.Margin = new Thickness(0, 5, 0, 0);
			hideAddButton.SetValue(Button.CornerRadiusProperty, 30);
			hideAddButton.HeightRequest = 60.0;
			hideAddButton.WidthRequest = 60.0;
			hideAddButton.SetValue(Button.FontSizeProperty, 30.0);
			hideAddButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("FABMenuIsExpanded"));
			hideAddButton.SetBinding(Button.CommandProperty, new Binding("PieceWorkManageCommand", BindingMode.TwoWay));
			toggleButtons.Children.Add(hideAddButton);

			fabMenu.Children.Add(toggleButtons);
			contentLayout.Children.Add(fabMenu);
			rootGrid.Children.Add(contentLayout);

			var tabSwitcher = new TabSwitcher();
			Grid.SetRow(tabSwitcher, 1);
			tabSwitcher.Margin = new Thickness(0, -6, 0, 0);
			tabSwitcher.SetBinding(TabSwitcher.TabsProperty, new Binding("TabComponent.Tabs"));
			tabSwitcher.SetBinding(VisualElement.IsVisibleProperty, new Binding("TabComponent.TabsAreVisible"));
			tabSwitcher.SetValue(TabSwitcher.SelectedTabProperty, 0);
			rootGrid.Children.Add(tabSwitcher);

			Content = rootGrid;
		}

		/// <summary>
		/// Searches the page dictionary first and then the application's; a missing key throws
		/// KeyNotFoundException. For example, "TextConverter" is not in the page dictionary, so it
		/// comes from Application.Current.Resources.
		/// </summary>
		private object ResolveStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}

		private sealed partial class SourceGen_LoadDataTemplate_Case19Controls_sg54sg {
			/// <summary>
			/// Ancestors of the row, innermost first: collection view, absolute layout, root grid
			/// and page. FindResource searches them in this order.
			/// </summary>
			internal object[] parentValues;
			internal PieceWorkListPage root;

			// The page's name scope (it holds "accessoryList"); no other name scope encloses the
			// template here, so _scope18, _scope24, _scope25 and _scope37 stay null and are skipped.
			internal INameScope _scope0;
			internal INameScope _scope18;
			internal INameScope _scope24;
			internal INameScope _scope25;
			internal INameScope _scope37;

			/// <summary>
			/// Called by the DataTemplate each time a row view is needed, so every row gets fresh
			/// controls, and the list item becomes their BindingContext.
			/// </summary>
			internal object LoadDataTemplate() {
				var itemGrid = new Grid();
				// Giving each row its own name scope keeps names inside a row from clashing with
				// other rows or with the page scope.
				NameScope.SetNameScope(itemGrid, new NameScope());
				itemGrid.AutomationId = "ListViewItem";
				// Background and opacity both follow IsHarmed through converters, with "white" and
				// "0.7" passed as the converter parameters.
				itemGrid.SetBinding(VisualElement.BackgroundColorProperty,
					new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvPrimaryColor"), "white"));
				itemGrid.SetBinding(VisualElement.OpacityProperty,
					new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvBoolToOpacity"), "0.7"));
				// Column 0 takes the remaining width for the description, while columns 1 and 2
				// size to the quantity controls and the remove icon.
				itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

				var descriptionGrid = new Grid();
				Grid.SetColumn(descriptionGrid, 0);
				descriptionGrid.Padding = new Thickness(4);
				descriptionGrid.Margin = new Thickness(10, 0, 0, 0);
				// Row 0 holds the name label and row 1 holds the measure unit and article number.
				descriptionGrid.RowDefinitions.Add(new RowDefinition());
				descriptionGrid.RowDefinitions.Add(new RowDefinition());

				var nameLabel = new Label();
				nameLabel.AutomationId = "Label";
				nameLabel.SetBinding(Label.TextProperty, new Binding("Label", BindingMode.OneWay));
				nameLabel.SetBinding(Label.FontAttributesProperty,
					new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvItalicFont")));
				nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
				nameLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
				nameLabel.VerticalOptions = LayoutOptions.Center;
				descriptionGrid.Children.Add(nameLabel);

				var detailsStack = new StackLayout();
				Grid.SetRow(detailsStack, 1);
				detailsStack.HorizontalOptions = LayoutOptions.StartAndExpand;
				detailsStack.Orientation = StackOrientation.Horizontal;

				var measureIcon = new FontAwesomeLabel();
				measureIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_ruler_vertical);
				measureIcon.TextColor = (Color)FindResource("disabled");
				measureIcon.VerticalOptions = LayoutOptions.Center;
				measureIcon.VerticalTextAlignment = TextAlignment.Center;
				measureIcon.HorizontalTextAlignment = TextAlignment.Center;
				measureIcon.FontSize = 14;
				measureIcon.Margin = new Thickness(0, 0, 6, 0);
				detailsStack.Children.Add(measureIcon);

				var measureUnitLabel = new Label();
				measureUnitLabel.HorizontalOptions = LayoutOptions.Start;
				measureUnitLabel.SetBinding(Label.TextProperty, new Binding("MeasureUnit"));
				measureUnitLabel.VerticalOptions = LayoutOptions.Center;
				measureUnitLabel.FontSize = Device.GetNamedSize(NamedSize.Small, measureUnitLabel.GetType());
				measureUnitLabel.TextColor = (Color)FindResource("disabled");
				measureUnitLabel.LineBreakMode = LineBreakMode.TailTruncation;
				detailsStack.Children.Add(measureUnitLabel);

				var articleNumberLabel = new Label();
				articleNumberLabel.AutomationId = "ArticleNumber";
				articleNumberLabel.SetBinding(Label.TextProperty, new Binding("ArticleNumber", BindingMode.OneWay));
				articleNumberLabel.SetBinding(Label.FontAttributesProperty,
					new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvItalicFont")));
				articleNumberLabel.VerticalOptions = LayoutOptions.Center;
				articleNumberLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
				articleNumberLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, articleNumberLabel.GetType());
				articleNumberLabel.Margin = new Thickness(6, 0, 6, 0);
				articleNumberLabel.LineBreakMode = LineBreakMode.TailTruncation;
				detailsStack.Children.Add(articleNumberLabel);

				descriptionGrid.Children.Add(detailsStack);
				itemGrid.Children.Add(descriptionGrid);

				// Column 1 holds both this label and quantityInput. Their IsVisible bindings are
				// opposite on IsReadOnly, so only one of them shows at a time.
				var readOnlyQuantityLabel = new Label();
				Grid.SetColumn(readOnlyQuantityLabel, 1);
				readOnlyQuantityLabel.Margin = new Thickness(0, 0, 10, 0);
				readOnlyQuantityLabel.AutomationId = "ReadOnlyQuantity";
				readOnlyQuantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity", BindingMode.OneWay));
				// The row's BindingContext is the item, so the page-level IsReadOnly is reached
				// through the BindingContext of the accessoryList collection view.
				readOnlyQuantityLabel.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("BindingContext.IsReadOnly", source: FindReference("accessoryList")));
				readOnlyQuantityLabel.SetBinding(Label.FontAttributesProperty,
					new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvItalicFont")));
				readOnlyQuantityLabel.VerticalOptions = LayoutOptions.Center;
				readOnlyQuantityLabel.LineBreakMode = LineBreakMode.TailTruncation;
				itemGrid.Children.Add(readOnlyQuantityLabel);

				var quantityInput = new CustomRadNumericInput();
				quantityInput.AutomationId = "QuantityValue";
				Grid.SetColumn(quantityInput, 1);
				// Entry cannot go below zero, and the TwoWay Quantity binding writes edits back to
				// the item.
				quantityInput.SetValue(RadNumericInput.MinimumProperty, 0d);
				quantityInput.Margin = new Thickness(10);
				quantityInput.MinimumWidthRequest = 150;
				quantityInput.SetBinding(CustomRadNumericInput.PrecisionProperty, new Binding("Precision"));
				quantityInput.SetBinding(RadNumericInput.ValueProperty, new Binding("Quantity", BindingMode.TwoWay));
				quantityInput.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("BindingContext.IsReadOnly", converter: (IValueConverter)FindResource("cnvInverseBoolean"),
						source: FindReference("accessoryList")));
				// Editing is possible only while the item's IsNotHarmed is true.
				quantityInput.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotHarmed"));
				itemGrid.Children.Add(quantityInput);

				var removeButton = new FontAwesomeLabel();
				Grid.SetColumn(removeButton, 2);
				removeButton.AutomationId = "RemoveAccessoryButton";
				removeButton.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_trash_alt);
				removeButton.SetBinding(Label.TextColorProperty,
					new Binding("IsNotHarmed", BindingMode.OneWay, (IValueConverter)FindResource("cnvPrimaryColor"), "white"));
				removeButton.VerticalOptions = LayoutOptions.Center;
				removeButton.VerticalTextAlignment = TextAlignment.Center;
				removeButton.HorizontalTextAlignment = TextAlignment.Center;
				removeButton.HeightRequest = 45;
				removeButton.WidthRequest = 45;
				removeButton.FontSize = 20;
				removeButton.Margin = new Thickness(10);
				// Hidden in read-only mode, the same way as quantityInput.
				removeButton.SetBinding(VisualElement.IsVisibleProperty,
					new Binding("BindingContext.IsReadOnly", converter: (IValueConverter)FindResource("cnvInverseBoolean"),
						source: FindReference("accessoryList")));
				// The delete command lives on the page view model, while the "." binding passes
				// the row's own item as the command parameter.
				removeButton.SetBinding(FontAwesomeLabel.CommandProperty,
					new Binding("BindingContext.AccessoryDeleteCommand", BindingMode.OneWay, source: FindReference("accessoryList")));
				removeButton.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
				itemGrid.Children.Add(removeButton);

				return itemGrid;
			}

			/// <summary>
			/// Returns the first match from the VisualElement dictionaries in parentValues, then
			/// tries the application dictionary. A miss returns null, which casts to a null
			/// converter instead of throwing.
			/// </summary>
			private object FindResource(string key) {
				foreach (var parent in parentValues) {
					if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
						return value;
				}
				if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
					return appValue;
				return null;
			}

			private object FindReference(string name) {
				// Searches the innermost scope first. Only _scope0 is set, so "accessoryList"
				// resolves to the page's collection view. If no scope knows the name, the method
				// returns null.
				foreach (INameScope scope in new[] { _scope37, _scope25, _scope24, _scope18, _scope0 }) {
					var element = scope?.FindByName(name);
					if (element != null)
						return element;
				}
				return null;
			}
		}
	}
}
#pragma warning restore
