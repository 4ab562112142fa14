#pragma warning disable
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Converters;

namespace ZalreTia.Forms.Pages.LEM.PieceWork
{
	public partial class PieceWorkListPage : global::ZalreTia.Forms.Pages.Custom.TelvavikPathContentPage
	{
		/// <summary>
		/// Must assign accessoryList before returning, as the MemberNotNull attribute promises.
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

			var itemTemplateLoader = new AccessoryItemTemplateLoader();
			itemTemplateLoader.root = this;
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
		/// Looks in the page's own dictionary first, so a key defined here shadows an
		/// application-wide one of the same name.
		/// </summary>
		private object ResolveStaticResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			// A key found in neither dictionary throws, so the casts at each call never receive
			// null.
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
#pragma warning restore
