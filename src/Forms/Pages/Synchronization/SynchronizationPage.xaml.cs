using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.Forms.Pages.Synchronization;

public partial class SynchronizationPage : ZalreTia.Forms.Pages.Custom.TelvavikPathContentPage, ZalreTia.Interfaces.IPageReset
{
	private StackLayout slMain;
	private Label screenInfoLabel;
	private Label syncLabel;
	private Label errorMessage;

	public SynchronizationPage(PageViewModel pageViewModel) : base(pageViewModel)
	{
		InitializeComponent();
	}

	#region methods
	/// <summary>
	/// Leaving the page starts the next synchronization with an empty step summary.
	/// </summary>
	public void Reset()
	{
		Locator.SetNewSingleton(typeof(ISyncOperationInfoService));
	}

	/// <summary>
	/// Builds the page layout
	/// </summary>
	private void InitializeComponent()
	{
		this.Resources = new ResourceDictionary();
		this.Resources.Add("cnvFontSize", new Converters.HeightToFontSizeConverter());
		this.Resources.Add("cnvInverseBoolean", new Converters.InverseBooleanConverter());

		this.BackgroundColor = (Color)App.Current.Resources["primary"];

		this.SetBinding(TitleProperty, new Binding() { Converter = (IValueConverter)App.Current.Resources["TextConverter"], ConverterParameter = "group:Mobile_Main;key:SynchronizationPage_Synchronization", Path = "Texts" });

		this.AutomationId = nameof(SynchronizationPage);

		// #Collection view grouped
		Grid gridSummary = new Grid();
		gridSummary.RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star));
		Controls.ExtendedCollectionView cvSummary = new Controls.ExtendedCollectionView();
		Grid.SetRow(cvSummary, 1);
		cvSummary.SetBinding(ItemsView.ItemsSourceProperty, new Binding() { Path = "GroupedSummary" });
		cvSummary.VerticalScrollBarVisibility = ScrollBarVisibility.Always;
		cvSummary.IsGrouped = true;
		cvSummary.GroupHeaderTemplate = new DataTemplate(this.LoadGroupHeaderTemplate);
		cvSummary.ItemTemplate = new DataTemplate(this.LoadItemTemplate);
		gridSummary.Children.Add(cvSummary);

		StackLayout mainLayout = new StackLayout();
		mainLayout.Children.Add(gridSummary);

		// ------------------------------

		this.slMain = new StackLayout();
		this.slMain.SetBinding(VisualElement.IsVisibleProperty, new Binding() { Mode = BindingMode.OneWay, Converter = (IValueConverter)this.Resources["cnvInverseBoolean"], Path = "ShowSyncProcess" });

		// #Summary
		StackLayout slSummary = new StackLayout() { Margin = new Thickness(0, 60, 0, 0) };
		Controls.FontAwesomeButton btnSummary = new Controls.FontAwesomeButton() { Text = Icon.FA_database, TextColor = (Color)App.Current.Resources["white"], BackgroundColor = Colors.Transparent };
		btnSummary.SetBinding(Controls.FontAwesomeButton.HeightRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "12", Path = "ScreenSize" });
		btnSummary.SetBinding(Controls.FontAwesomeButton.WidthRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "12", Path = "ScreenSize" });
		btnSummary.SetBinding(Controls.FontAwesomeButton.FontSizeProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "10", Path = "ScreenSize" });
		btnSummary.IsEnabled = false;
		slSummary.Children.Add(btnSummary);

		// #DownloadArrow
		Controls.FontAwesomeButton btnDownloadArrow = new Controls.FontAwesomeButton() { Margin = new Thickness(0, 10), Text = Icon.FA_arrow_down_full, TextColor = (Color)App.Current.Resources["white"], BackgroundColor = Colors.Transparent };
		btnDownloadArrow.SetBinding(Controls.FontAwesomeButton.HeightRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "7", Path = "ScreenSize" });
		btnDownloadArrow.SetBinding(Controls.FontAwesomeButton.WidthRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "8", Path = "ScreenSize" });
		btnDownloadArrow.SetBinding(Controls.FontAwesomeButton.FontSizeProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "5", Path = "ScreenSize" });
		btnDownloadArrow.SetBinding(Controls.FontAwesomeButton.IsVisibleProperty, new Binding() { Mode = BindingMode.OneWay, Path = "DownloadArrowIsVisible" });
		btnDownloadArrow.IsEnabled = false;
		slSummary.Children.Add(btnDownloadArrow);

		// #UploadArrow
		Controls.FontAwesomeButton btnUploadArrow = new Controls.FontAwesomeButton() { Margin = new Thickness(0, 10), Text = Icon.FA_arrow_alt_up, TextColor = (Color)App.Current.Resources["white"], BackgroundColor = Colors.Transparent };
		btnUploadArrow.SetBinding(Controls.FontAwesomeButton.HeightRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "7", Path = "ScreenSize" });
		btnUploadArrow.SetBinding(Controls.FontAwesomeButton.WidthRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "8", Path = "ScreenSize" });
		btnUploadArrow.SetBinding(Controls.FontAwesomeButton.FontSizeProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "5", Path = "ScreenSize" });
		btnUploadArrow.SetBinding(Controls.FontAwesomeButton.IsVisibleProperty, new Binding() { Mode = BindingMode.OneWay, Path = "UploadArrowIsVisible" });
		btnUploadArrow.IsEnabled = false;
		slSummary.Children.Add(btnUploadArrow);

		// #Sync
		Controls.FontAwesomeButton btnSync = new Controls.FontAwesomeButton() { Margin = new Thickness(0, 10), Text = Icon.FA_retweet, TextColor = (Color)App.Current.Resources["white"], BackgroundColor = Colors.Transparent };
		btnSync.SetBinding(Controls.FontAwesomeButton.HeightRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "7", Path = "ScreenSize" });
		btnSync.SetBinding(Controls.FontAwesomeButton.WidthRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "10", Path = "ScreenSize" });
		btnSync.SetBinding(Controls.FontAwesomeButton.FontSizeProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "5", Path = "ScreenSize" });
		btnSync.SetBinding(Controls.FontAwesomeButton.IsVisibleProperty, new Binding() { Mode = BindingMode.OneWay, Path = "SyncArrowIsVisible" });
		btnSync.IsEnabled = false;
		slSummary.Children.Add(btnSync);

		// #ShowScreen
		Controls.FontAwesomeButton btnShowScreen = new Controls.FontAwesomeButton() { Margin = new Thickness(0, 10), Text = Icon.FA_mobile, TextColor = (Color)App.Current.Resources["white"], BackgroundColor = Colors.Transparent };
		btnShowScreen.SetBinding(Controls.FontAwesomeButton.HeightRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "12", Path = "ScreenSize" });
		btnShowScreen.SetBinding(Controls.FontAwesomeButton.WidthRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "12", Path = "ScreenSize" });
		btnShowScreen.SetBinding(Controls.FontAwesomeButton.FontSizeProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "10", Path = "ScreenSize" });
		btnShowScreen.IsEnabled = false;
		slSummary.Children.Add(btnShowScreen);

		// #ScreenInfo
		StackLayout slScreenInfo = new StackLayout() { IsVisible = DeviceInfo.Platform == DevicePlatform.iOS };
		this.screenInfoLabel = new Label();
		this.screenInfoLabel.Padding = new Thickness(20, 10);
		this.screenInfoLabel.Margin = new Thickness(0, 10, 0, 10);
		this.screenInfoLabel.SetBinding(Label.TextProperty, new Binding() { Converter = (IValueConverter)App.Current.Resources["TextConverter"], ConverterParameter = "group:Mobile_Main;key:Message_KeepScreenOn", Path = "Texts" });
		this.screenInfoLabel.HorizontalTextAlignment = TextAlignment.Center;
		this.screenInfoLabel.VerticalTextAlignment = TextAlignment.Center;
		this.screenInfoLabel.HorizontalOptions = LayoutOptions.Center;
		this.screenInfoLabel.VerticalOptions = LayoutOptions.Center;
		this.screenInfoLabel.TextColor = (Color)App.Current.Resources["primary"];
		this.screenInfoLabel.BackgroundColor = (Color)App.Current.Resources["white"];
		this.screenInfoLabel.SetBinding(Label.IsVisibleProperty, new Binding() { Path = "IndicatorRunning" });
		slScreenInfo.Children.Add(this.screenInfoLabel);
		slSummary.Children.Add(slScreenInfo);

		this.slMain.Children.Add(slSummary);

		// #ActivityIndicator
		StackLayout slActivityIndicator = new StackLayout() { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.CenterAndExpand };
		Controls.BusyIndicator activitySync = new Controls.BusyIndicator() { AutomationId = "ActivityIndicator" };
		activitySync.SetBinding(Controls.BusyIndicator.IsBusyProperty, new Binding() { Path = "IndicatorRunning" });
		activitySync.AnimationContentColor = (Color)App.Current.Resources["white"];
		slActivityIndicator.Children.Add(activitySync);

		// #SyncLabel
		this.syncLabel = new Label();
		this.syncLabel.SetBinding(Label.TextProperty, new Binding() { Path = "SyncLabel" });
		this.syncLabel.FontSize = Device.GetNamedSize(NamedSize.Large, this.syncLabel);
		this.syncLabel.HorizontalOptions = LayoutOptions.Center;
		this.syncLabel.TextColor = (Color)App.Current.Resources["white"];
		this.syncLabel.Padding = new Thickness(15, 0, 15, 0);
		slActivityIndicator.Children.Add(this.syncLabel);

		// #ErrorMessage
		this.errorMessage = new Label();
		this.errorMessage.SetBinding(Label.TextProperty, new Binding() { Path = "ErrorMessage" });
		this.errorMessage.FontSize = Device.GetNamedSize(NamedSize.Small, this.errorMessage);
		this.errorMessage.HorizontalOptions = LayoutOptions.Center;
		this.errorMessage.TextColor = (Color)App.Current.Resources["white"];
		this.errorMessage.AutomationId = "ErrorMessage";
		this.errorMessage.Padding = new Thickness(15, 0, 15, 0);
		slActivityIndicator.Children.Add(this.errorMessage);

		// #LastSyncDate
		StackLayout slLastSync = new StackLayout() { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(0, 6, 0, 0) };

		Label lblLastSyncLabel = new Label() { HorizontalOptions = LayoutOptions.Center };
		lblLastSyncLabel.SetBinding(Label.TextProperty, new Binding() { Converter = (IValueConverter)App.Current.Resources["TextConverter"], ConverterParameter = "group:Mobile_Main;key:SynchronizationPage_LastSynchronizationOn", Path = "Texts" });
		lblLastSyncLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, lblLastSyncLabel);
		lblLastSyncLabel.TextColor = (Color)App.Current.Resources["white"];
		lblLastSyncLabel.SetBinding(Label.IsVisibleProperty, new Binding() { Mode = BindingMode.OneWay, Path = "LastSyncDateExists" });
		slLastSync.Children.Add(lblLastSyncLabel);

		Label labelLastSync = new Label() { HorizontalOptions = LayoutOptions.Center };
		labelLastSync.SetBinding(Label.TextProperty, new Binding() { Mode = BindingMode.OneWay, Path = "LastSyncDate" });
		labelLastSync.FontSize = Device.GetNamedSize(NamedSize.Micro, labelLastSync);
		labelLastSync.TextColor = (Color)App.Current.Resources["white"];
		labelLastSync.SetBinding(Label.IsVisibleProperty, new Binding() { Mode = BindingMode.OneWay, Path = "LastSyncDateExists" });
		slLastSync.Children.Add(labelLastSync);

		slActivityIndicator.Children.Add(slLastSync);

		this.slMain.Children.Add(slActivityIndicator);

		// #Cancel
		Telerik.Maui.Controls.RadButton btnSyncCancel = new Telerik.Maui.Controls.RadButton();
		btnSyncCancel.SetBinding(Button.TextProperty, new Binding() { Converter = (IValueConverter)App.Current.Resources["TextConverter"], ConverterParameter = "group:Mobile_Main;key:SynchronizationPage_Cancel", Path = "Texts" });
		btnSyncCancel.SetBinding(Button.IsVisibleProperty, new Binding() { Path = "CancelVisibility" });
		btnSyncCancel.TextColor = (Color)App.Current.Resources["primary"];
		btnSyncCancel.BackgroundColor = (Color)App.Current.Resources["white"];
		btnSyncCancel.Opacity = 0.5;
		btnSyncCancel.SetBinding(Button.CornerRadiusProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "3", Path = "ScreenSize" });
		btnSyncCancel.SetBinding(Button.HeightRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "6", Path = "ScreenSize" });
		btnSyncCancel.SetBinding(Button.WidthRequestProperty, new Binding() { Converter = (IValueConverter)this.Resources["cnvFontSize"], ConverterParameter = "30", Path = "ScreenSize" });
		btnSyncCancel.FontSize = Device.GetNamedSize(NamedSize.Large, btnSyncCancel);
		btnSyncCancel.Padding = new Thickness(20, 10);
		btnSyncCancel.Margin = new Thickness(0, 30, 0, 30);
		btnSyncCancel.FontAutoScalingEnabled = true;
		btnSyncCancel.SetBinding(Button.CommandProperty, new Binding() { Mode = BindingMode.OneWay, Path = "CancelSyncCommand" });
		this.slMain.Children.Add(btnSyncCancel);

		mainLayout.Children.Add(this.slMain);
		ScrollView scrollview = new ScrollView();
		scrollview.Content = mainLayout;
		this.Content = scrollview;
	}

	/// <summary>
	/// Builds the header of one summary group: a tick or a warning sign, the group's label and,
	/// when the group failed, its error message.
	/// </summary>
	private object LoadGroupHeaderTemplate()
	{
		Grid grid = new Grid() { Padding = new Thickness(10), BackgroundColor = (Color)App.Current.Resources["lighterGray"] };
		grid.ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star));
		grid.RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto));

		Controls.FontAwesomeLabel successIcon = new Controls.FontAwesomeLabel() { FontSize = 20, Margin = new Thickness(0, 0, 10, 0), VerticalTextAlignment = TextAlignment.Center, TextColor = (Color)App.Current.Resources["darkGreen"] };
		successIcon.SetValue(Controls.FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_check);
		successIcon.SetBinding(Label.IsVisibleProperty, new Binding() { Mode = BindingMode.OneWay, Path = "Success" });
		grid.Children.Add(successIcon);

		Controls.FontAwesomeLabel errorIcon = new Controls.FontAwesomeLabel() { FontSize = 20, Margin = new Thickness(0, 0, 10, 0), VerticalTextAlignment = TextAlignment.Center, TextColor = (Color)App.Current.Resources["darkRed"] };
		errorIcon.SetValue(Controls.FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_exclamation_circle);
		errorIcon.SetBinding(Label.IsVisibleProperty, new Binding() { Mode = BindingMode.OneWay, Converter = (IValueConverter)this.Resources["cnvInverseBoolean"], Path = "Success" });
		grid.Children.Add(errorIcon);

		Label groupLabel = new Label() { FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center, TextColor = (Color)App.Current.Resources["primary"] };
		Grid.SetColumn(groupLabel, 1);
		groupLabel.SetBinding(Label.TextProperty, new Binding() { Mode = BindingMode.OneWay, Path = "Label" });
		grid.Children.Add(groupLabel);

		Label groupError = new Label() { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = (Color)App.Current.Resources["darkRed"] };
		Grid.SetColumn(groupError, 1);
		Grid.SetRow(groupError, 1);
		groupError.SetBinding(Label.TextProperty, new Binding() { Mode = BindingMode.OneWay, Path = "ErrorMessage" });
		groupError.SetBinding(Label.IsVisibleProperty, new Binding() { Mode = BindingMode.OneWay, Converter = (IValueConverter)this.Resources["cnvInverseBoolean"], Path = "Success" });
		grid.Children.Add(groupError);

		return grid;
	}

	/// <summary>
	/// Builds one summary line: its label and the error message it carries, if any.
	/// </summary>
	private object LoadItemTemplate()
	{
		StackLayout item = new StackLayout() { Padding = new Thickness(40, 5, 10, 5) };

		Label itemLabel = new Label();
		itemLabel.SetBinding(Label.TextProperty, new Binding() { Mode = BindingMode.OneWay, Path = "Label" });
		item.Children.Add(itemLabel);

		Label itemError = new Label() { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = (Color)App.Current.Resources["darkRed"] };
		itemError.SetBinding(Label.TextProperty, new Binding() { Mode = BindingMode.OneWay, Path = "ErrorMessage" });
		item.Children.Add(itemError);

		return item;
	}
	#endregion
}
