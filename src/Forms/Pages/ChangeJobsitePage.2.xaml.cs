using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ZalreTia.Forms.Pages
{
	public partial class ChangeJobsitePage : ZalreTia.Forms.Pages.Custom.TelvavikPathContentPage
	{
		private sealed partial class btl
		{
			internal object LoadDataTemplate()
			{
				var component = new StackLayout();
				// Gives each templated item its own name scope.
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
				// A 3:1 split gives the text three quarters of the width and the button one
				// quarter.
				MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3d, GridUnitType.Star) });
				MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

				var syncStackLayout = new HorizontalStackLayout { Margin = new Thickness(0d, 0d, 0d, 6d) };

				var syncignButtonLabel = new ZalreTia.Forms.Controls.FontAwesomeButton
				{
					Margin = new Thickness(0d, 0d, 6d, 0d),
					Text = ZalreTia.ViewModel.Common.Icon.FA_circle
				};
				// Text and background use the same converter, so the glyph blends into the fill
				// and the dot reads as one solid colour.
				syncignButtonLabel.SetBinding(Button.TextColorProperty, new Binding(".", converter: (IValueConverter)FindResource("cnvSynchronizationColor")));
				syncignButtonLabel.SetBinding(VisualElement.BackgroundColorProperty, new Binding(".", converter: (IValueConverter)FindResource("cnvSynchronizationColor")));
				// A radius of 5 on a 10 by 10 box makes the dot a circle.
				syncignButtonLabel.CornerRadius = 5;
				syncignButtonLabel.HeightRequest = 10d;
				syncignButtonLabel.WidthRequest = 10d;
				syncignButtonLabel.FontSize = 5d;
				// Disabled so the dot is display-only and takes no taps.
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
				// Bound through the list's BindingContext so the translation comes from the shared
				// texts; the group and key in the parameter select the entry.
				syncMessage1Label.SetBinding(Label.TextProperty, new Binding("BindingContext.Texts", converter: lastSyncConverter, converterParameter: "group:Mobile_Main;key:ChangeJobsitePage_LastSyncOn", source: FindReference("jobsitesList")));
				syncMessage1Label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
				syncMessage1Label.HorizontalOptions = LayoutOptions.Center;
				// Both date labels share this flag, so the whole second row disappears when no
				// last date exists.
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
				// Spans all three rows in the right column so the button sits beside the whole
				// text block.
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
				// The source is the "jobsitesList" element, so the command comes from that list's
				// BindingContext, not from the row item.
				syncButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.JobsitesChangeCommand", BindingMode.OneWay, source: FindReference("jobsitesList")));
				// "." passes the row item itself, which tells the command which jobsite was
				// tapped.
				syncButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
				MainGrid.Children.Add(syncButton);

				RadBorder1.Content = MainGrid;
				component.Children.Add(RadBorder1);
				return component;
			}

			private object FindResource(string key)
			{
				// Parents are checked in list order, and for each the element's own Resources come
				// before a plain dictionary; the application resources are only the fallback, and
				// a missing key throws.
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
				// Scopes are searched in this fixed order and the first non-null match wins; null
				// scopes are skipped, and an unmatched name throws instead of returning null.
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
}
