/*
 * Builds a tab bar from a list of TabViewModel, with one equal-width column per tab holding a
 * caption, an icon and a transparent button on top. Assigning Tabs unsubscribes the old tabs,
 * subscribes the new ones and rebuilds the whole grid. SetTabsColor then paints the tab at
 * SelectedTab with the "primary" resource colour and the others gray, and dims and strikes through
 * disabled tabs. A click runs the tab's Command only if that tab is enabled and not already
 * selected. SelectedTab has only a getter here, so this class never changes the selection itself;
 * a new index arrives through the two-way binding.
 */
using System.Collections.Generic;
using ZalreTia.ViewModel.Common;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ZalreTia.Forms.Controls
{
    public class TabSwitcher : ContentView
    {
        /// <summary>
        /// One default list instance is shared by every TabSwitcher that never has Tabs set.
        /// </summary>
        public static readonly BindableProperty TabsProperty = BindableProperty.Create(propertyName: nameof(Tabs),
                                                                                       returnType: typeof(List<TabViewModel>),
                                                                                       declaringType: typeof(TabSwitcher),
                                                                                       defaultValue: new List<TabViewModel>(),
                                                                                       defaultBindingMode: BindingMode.OneWay,
                                                                                       propertyChanged: (bindableObject, oldValue, newValue) => ((TabSwitcher)bindableObject).TabsReplaced((List<TabViewModel>)oldValue, (List<TabViewModel>)newValue));

        /// <summary>
        /// Two-way so a binding source can move the highlight; the callback repaints only once the
        /// tabs have been built.
        /// </summary>
        public static readonly BindableProperty SelectedTabProperty = BindableProperty.Create(propertyName: nameof(SelectedTab), returnType: typeof(int), declaringType: typeof(TabSwitcher), defaultValue: 0, defaultBindingMode: BindingMode.TwoWay,
                                                                                              propertyChanged: (bindableObject, oldValue, newValue) => ((TabSwitcher)bindableObject).SelectedTabChanged((int)newValue));

        /// <summary>
        /// Before the first Tabs assignment _tabs is null, so the index is only stored and is
        /// applied when the grid is built.
        /// </summary>
        private void SelectedTabChanged(int newValue)
        {
            if (_tabs != null)
            {
                SetTabsColor(newValue);
            }
        }

        /// <summary>
        /// Removing the handlers from the old list stops a discarded list from triggering repaints
        /// or rebuilds of this control.
        /// </summary>
        private void TabsReplaced(List<TabViewModel> oldValue, List<TabViewModel> newValue)
        {
            if (oldValue != null && oldValue != newValue)
            {
                foreach (var tab in oldValue)
                {
                    tab.PropertyChanged -= TabViewModelPropertyChanged;
                }
            }

            TabsPropertyChanged(newValue);
        }

        /// <summary>
        /// One cell grid per tab, in the same order as Tabs. SetTabsColor indexes Tabs by positions
        /// in this list, so both must have the same length.
        /// </summary>
        private List<Grid> _tabs;

        /// <summary>
        /// The outer row that becomes Content; it is replaced as a whole on every rebuild.
        /// </summary>
        private Grid _grid;

        public List<TabViewModel> Tabs
        {
            get
            {
                return (List<TabViewModel>)GetValue(TabsProperty);
            }

            set
            {
                SetValue(TabsProperty, value);
            }
        }

        public int SelectedTab
        {
            get
            {
                return (int)GetValue(SelectedTabProperty);
            }
        }

        /// <summary>
        /// Subscribes through Tabs but builds from newValue. Both are the same list when called
        /// from the change callback or from a Label update.
        /// </summary>
        private void TabsPropertyChanged(List<TabViewModel> newValue)
        {

            // Remove-then-add keeps one handler per tab across rebuilds. Tabs from a replaced list
            // are unsubscribed when the list is replaced.
            foreach (var tab in Tabs)
            {
                tab.PropertyChanged -= TabViewModelPropertyChanged;
                tab.PropertyChanged += TabViewModelPropertyChanged;
            }

            // Fresh containers are created, so old cells and their click handlers are dropped
            // together with the previous grid.
            _tabs = new List<Grid>();

            _grid = new Grid { HeightRequest = 60 };

            // TryGetValue leaves the value null when a key is absent; the bar background is then
            // left unset.
            Application.Current.Resources.TryGetValue("lighterGray", out var lighterGray);
            Application.Current.Resources.TryGetValue("gray", out var gray);

            if (lighterGray != null)
            {
                _grid.BackgroundColor = (Color)lighterGray;
            }

            for (int i = 0; i < newValue.Count; i++)
            {
                TabViewModel tabViewModel = newValue[i];
                // A default column definition is star-sized, so n tabs share the width equally;
                // for example, four tabs get a quarter each.
                _grid.ColumnDefinitions.Add(new ColumnDefinition());

                // The caption is pushed down by a top margin of 30 and the icon is pulled up by
                // 14, which separates the two inside the same one-cell grid.
                Label label = new Label
                {
                    Text                   = tabViewModel.Label,
                    AutomationId           = tabViewModel.LabelAutomationId,
                    TextColor              = (Color)gray,
                    FontSize               = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                    HorizontalOptions      = LayoutOptions.Center,
                    VerticalOptions        = LayoutOptions.Center,
                    VerticalTextAlignment  = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode          = LineBreakMode.TailTruncation,
                    Margin                 = new Thickness(0, 30, 0, 0)
                };

                FontAwesomeLabel icon = new FontAwesomeLabel()
                {
                    IconAwesomeTag          = tabViewModel.Icon,
                    TextColor               = (Color)gray,
                    FontSize                = 25,
                    VerticalTextAlignment   = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Margin                  = new Thickness(0, -14, 0, 0),
                };

                // The button is added last, so it sits above the caption and icon and takes the
                // taps. Its AutomationId is the tab's position.
                FlatButton button = new FlatButton()
                {
                    Background   = MauiConsts.Colors.Transparent,
                    AutomationId = i.ToString()
                };

                Grid grid = new Grid();

                grid.Children.Add(label);
                grid.Children.Add(icon);
                grid.Children.Add(button);

                _tabs.Add(grid);
                // A for-loop variable is shared by all closures, so the index is copied to give
                // each click handler its own tab position.
                int tabIndex = i;

                button.Clicked += (sender, e) =>
                {
                    OnClicked(tabIndex);
                };

                // Inserting at i is the same as appending here, because the grid starts empty and
                // cells are added in order.
                _grid.Children.Insert(i, grid);
                _grid.SetColumn(grid, i);
            }

            // Re-applies the current selection so a rebuilt bar keeps its highlight and disabled
            // styling.
            SetTabsColor(SelectedTab);

            Content = _grid;
        }

        /// <summary>
        /// An IsEnabled change only repaints. A Label change writes the tab back at its own Index
        /// and rebuilds the whole bar, because captions are copied into labels only while building;
        /// Index must be a valid position in Tabs.
        /// </summary>
        private void TabViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsEnabled")
            {
                SetTabsColor(SelectedTab);
            }
            if (e.PropertyName == nameof(TabViewModel.Label))
            {
                if (sender is TabViewModel tabViewModel)
                {
                    Tabs[tabViewModel.Index] = tabViewModel;
                    TabsPropertyChanged(Tabs);
                }
            }
        }

        /// <summary>
        /// Clicking the already-selected tab does nothing. The command receives null as its
        /// parameter.
        /// </summary>
        private void OnClicked(int tabIndex)
        {
            if (SelectedTab != tabIndex)
            {
                TabViewModel tabModel = Tabs[tabIndex];

                if (tabModel.IsEnabled)
                {
                    tabModel.Command.Execute(null);
                }
            }
        }

        /// <summary>
        /// Does nothing unless both "primary" and "gray" resources exist. Example: with three tabs,
        /// selection 1 and tab 2 disabled, tab 1 is primary at full opacity, tabs 0 and 2 are gray,
        /// and tab 2 is struck through at 0.3 opacity.
        /// </summary>
        private void SetTabsColor(int tabIndex)
        {
            Application.Current.Resources.TryGetValue("primary", out var primary);
            Application.Current.Resources.TryGetValue("gray", out var gray);

            if (primary != null && gray != null)
            {
                for (int i = 0; i < _tabs.Count; i++)
                {
                    var color   = i == tabIndex ? (Color)primary : (Color)gray;
                    var opacity = Tabs[i].IsEnabled ? 1 : 0.3;
                    var decoration = Tabs[i].IsEnabled ? TextDecorations.None : TextDecorations.Strikethrough;

                    // Only children that are Labels are styled; the button is skipped.
                    foreach (var item in _tabs[i].Children)
                    {
                        var label = item as Label;

                        if (label != null)
                        {
                            label.TextColor = color;
                            label.Opacity = opacity;

                            // Strikethrough is applied only to labels that have text.
                            if (!string.IsNullOrEmpty(label.Text))
                            {
                                label.TextDecorations = decoration;
                            }
                        }
                    }
                }
            }
        }
    }
}
