using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Controls;
using ZalreTia.ViewModel.Common;
using Telerik.Maui.Controls;

namespace ZalreTia.Forms.Pages.LEM
{
    public partial class WorkPackagesPage : ContentView
    {
        private sealed partial class bus
        {
            /// <summary>
            /// Builds one row for a worker: an icon cell, the name, optional overtime and
            /// double-time badges, and standard hours. Tapping anywhere on the row runs the
            /// timesheet command.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Grid grid = new Grid();
                Grid workerIconGrid = new Grid();
                // Each row gets its own name scope so that every row's "workerIconGrid" is
                // registered separately and names don't clash between rows.
                NameScope _nameScope = new NameScope();
                NameScope.SetNameScope(grid, _nameScope);
                ((INameScope)_nameScope).RegisterName("workerIconGrid", workerIconGrid);
                // StyleId is set only when it is empty, so a value that is already there is kept.
                if (workerIconGrid.StyleId == null)
                {
                    workerIconGrid.StyleId = "workerIconGrid";
                }
                grid.Padding = new Thickness(0d, 10d);

                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.AutomationId = "EditWkpgButton";
                // The command lives on the list's binding context rather than on the row item, so
                // the binding uses the element registered as "List" as its source. If "List" is
                // not found, the source is null and tapping the row runs no command.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.WorkPackagesPageViewModel.OpenTimeSheet", BindingMode.OneWay, source: FindReference("List", _nameScope)));
                // The command receives the row's WorkPackageId, not the whole row item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("WorkPackageId"));
                grid.GestureRecognizers.Add(tapGestureRecognizer);

                // Columns are icon, name and three badges or values. Only the name column takes
                // Star width, so a long name is truncated before the hour columns are squeezed.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                workerIconGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                FontAwesomeLabel userIcon = new FontAwesomeLabel();
                userIcon.FontSize = 13d;
                userIcon.Margin = new Thickness(10d, 0d);
                userIcon.HorizontalTextAlignment = TextAlignment.Start;
                userIcon.VerticalTextAlignment = TextAlignment.Center;
                userIcon.SetValue(FontAwesomeLabel.CurvedBackgroundColorProperty, Colors.Transparent);
                userIcon.TextColor = (Color)FindResource("lightGrey");
                userIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_user_circle);
                workerIconGrid.Children.Add(userIcon);

                FontAwesomeLabel outsideTeamIcon = new FontAwesomeLabel();
                outsideTeamIcon.FontSize = 10d;
                outsideTeamIcon.VerticalTextAlignment = TextAlignment.Start;
                // The left margin of 23 is the user icon's 10 left margin plus about a 13-point
                // glyph, which puts the arrow at the icon's right edge. The top margin of -2 lifts
                // it slightly above the icon so it reads as a corner marker.
                outsideTeamIcon.Margin = new Thickness(23d, -2d, 0d, 0d);
                outsideTeamIcon.TextColor = (Color)FindResource("lightGrey");
                outsideTeamIcon.BackgroundColor = Colors.Transparent;
                outsideTeamIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_arrow_right);
                // The marker appears only when IsOutsideTeam is true.
                outsideTeamIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOutsideTeam", BindingMode.OneWay));
                workerIconGrid.Children.Add(outsideTeamIcon);
                // workerIconGrid has no Grid.SetColumn call, so it stays in column 0.
                grid.Children.Add(workerIconGrid);

                Label nameLabel = new Label();
                Grid.SetColumn(nameLabel, 1);
                nameLabel.VerticalOptions = LayoutOptions.Center;
                nameLabel.LineBreakMode = LineBreakMode.TailTruncation;
                nameLabel.SetBinding(Label.TextProperty, new Binding("FullName", BindingMode.OneWay));
                nameLabel.AutomationId = "PeopleWorkPackageName";
                grid.Children.Add(nameLabel);

                RadBorder border2 = new RadBorder();
                Grid.SetColumn(border2, 2);
                border2.SetValue(RadBorder.CornerRadiusProperty, new Thickness(4d));
                border2.BackgroundColor = (Color)FindResource("primary");
                border2.Opacity = 0.6;
                border2.VerticalOptions = LayoutOptions.Center;
                border2.Padding = new Thickness(2d, 0d);
                border2.Margin = new Thickness(4d, 0d, 2d, 0d);
                // The overtime badge can be hidden on its own, and its Auto column then collapses
                // to no width.
                border2.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleOvertime"));
                StackLayout overtimextStackLayout = new StackLayout();
                overtimextStackLayout.Orientation = StackOrientation.Horizontal;

                Label overtimex = new Label();
                // The label text is looked up from the list's Texts with a group/key parameter, so
                // a label text is shared by every row.
                overtimex.SetBinding(Label.TextProperty, new Binding("BindingContext.Texts",
                    converter: (IValueConverter)FindResource("TextConverter"),
                    converterParameter: "group:Mobile_TimeRecording;key:PeoplePage_OT",
                    source: FindReference("List", _nameScope)));
                overtimex.VerticalOptions = LayoutOptions.Center;
                overtimex.TextColor = Colors.White;
                // Label sizes follow the platform's Micro named size rather than a fixed point
                // value.
                overtimex.FontSize = Device.GetNamedSize(NamedSize.Micro, overtimex.GetType());
                overtimextStackLayout.Children.Add(overtimex);

                Label overtimex3 = new Label();
                overtimex3.Margin = new Thickness(0d, 0d, 0d, 0d);
                overtimex3.SetBinding(Label.TextProperty, new Binding("OverTime", converter: (IValueConverter)FindResource("cnvTime")));
                overtimex3.TextColor = Colors.White;
                overtimex3.VerticalOptions = LayoutOptions.Center;
                overtimex3.FontSize = Device.GetNamedSize(NamedSize.Micro, overtimex3.GetType());
                overtimextStackLayout.Children.Add(overtimex3);
                border2.Content = overtimextStackLayout;
                grid.Children.Add(border2);

                RadBorder border3 = new RadBorder();
                Grid.SetColumn(border3, 3);
                border3.SetValue(RadBorder.CornerRadiusProperty, new Thickness(4d));
                border3.BackgroundColor = (Color)FindResource("primary");
                border3.Opacity = 0.6;
                border3.VerticalOptions = LayoutOptions.Center;
                border3.Padding = new Thickness(2d, 0d);
                border3.Margin = new Thickness(2d, 0d, 4d, 0d);
                // Same layout as the overtime badge, but the margins are mirrored (2 left, 4
                // right) so the two badges sit 4 apart.
                border3.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleDoubleTime"));
                StackLayout doubletimeStackLayout = new StackLayout();
                doubletimeStackLayout.Orientation = StackOrientation.Horizontal;

                Label doubletimex2 = new Label();
                doubletimex2.SetBinding(Label.TextProperty, new Binding("BindingContext.Texts",
                    converter: (IValueConverter)FindResource("TextConverter"),
                    converterParameter: "group:Mobile_TimeRecording;key:PeoplePage_DT",
                    source: FindReference("List", _nameScope)));
                doubletimex2.TextColor = Colors.White;
                doubletimex2.VerticalOptions = LayoutOptions.Center;
                doubletimex2.FontSize = Device.GetNamedSize(NamedSize.Micro, doubletimex2.GetType());
                doubletimeStackLayout.Children.Add(doubletimex2);

                Label doubletimex3 = new Label();
                doubletimex3.Margin = new Thickness(0d, 0d, 0d, 0d);
                doubletimex3.SetBinding(Label.TextProperty, new Binding("DoubleTime", converter: (IValueConverter)FindResource("cnvTime")));
                doubletimex3.TextColor = Colors.White;
                doubletimex3.VerticalOptions = LayoutOptions.Center;
                doubletimex3.FontSize = Device.GetNamedSize(NamedSize.Micro, doubletimex3.GetType());
                doubletimeStackLayout.Children.Add(doubletimex3);
                border3.Content = doubletimeStackLayout;
                grid.Children.Add(border3);

                Label plusTimex2 = new Label();
                Grid.SetColumn(plusTimex2, 4);
                plusTimex2.VerticalOptions = LayoutOptions.Center;
                // The right margin of 15 keeps the hours clear of the row's right edge.
                plusTimex2.Margin = new Thickness(0d, 0d, 15d, 0d);
                plusTimex2.SetBinding(Label.TextProperty, new Binding("StandardTime", converter: (IValueConverter)FindResource("cnvTime")));
                plusTimex2.AutomationId = "PeopleWorkPackageHours";
                grid.Children.Add(plusTimex2);
                return grid;
            }

            /// <summary>
            /// Looks a name up in the row's own scope first, then in the scopes held by the
            /// enclosing class, and returns the first non-null hit. The order matters because a
            /// name found in an earlier scope hides the same name in a later one. A scope that is
            /// null is skipped, and if no scope knows the name the result is null.
            /// </summary>
            private object FindReference(string name, NameScope templateScope)
            {
                foreach (INameScope scope in new INameScope[] { templateScope, _scope96, _scope86, _scope85, _scope0 })
                {
                    object value = scope?.FindByName(name);
                    if (value != null)
                    {
                        return value;
                    }
                }
                return null;
            }

            /// <summary>
            /// Searches the resources of each element in parentValues in order, then the
            /// application resources, and returns the first match. A missing key gives null.
            /// Because the callers cast the result to Color or IValueConverter, a missing Color key
            /// throws when unboxed.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (object parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                    {
                        return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                {
                    return appValue;
                }
                return null;
            }
        }
    }
}
