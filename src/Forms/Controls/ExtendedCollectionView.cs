/*
 * Collection view that turns a selection into a call of ItemTappedCommand and scrolls whenever a
 * new ScrollToItem is bound. When IsCollapsible is set, it wraps the caller's group header
 * template with a tap gesture. A tap toggles that group's IsExpanded flag in a cached copy of the
 * caller's groups, then rebuilds ItemsSource from the cache, with collapsed groups left empty. The
 * cache and a flag that marks internal ItemsSource changes are shared between the header update,
 * the tap command and the rebuild.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.Forms.Controls
{
    public class ExtendedCollectionView : CollectionView, IDisposable
    {
        private ICommandFactory _commandFactory;
        private ICommand _groupTappedCommand;
        /// <summary>
        /// The caller's groups with their full contents. Taps flip IsExpanded on these objects, and
        /// every rebuild copies children from them, so a collapsed group's items are never lost.
        /// </summary>
        private IList<ICollapsibleListGroup> _items;
        /// <summary>
        /// Set only while UpdateListContent assigns its rebuilt source. This stops
        /// UpdateGroupHeaderTemplate from replacing the cache with the rebuilt groups, some of
        /// which are empty.
        /// </summary>
        private bool _internalUpdate;
        /// <summary>
        /// The change callback runs only when the bound value actually changes, so a new
        /// ScrollToItem instance must be assigned to repeat a scroll.
        /// </summary>
        public static BindableProperty ScrollToItemProperty =
            BindableProperty.Create("ScrollToItem",
                typeof(ScrollToItem),
                typeof(ExtendedCollectionView),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: (bindableObject, oldValue, newValue) =>
                {
                    ((ExtendedCollectionView)bindableObject).OnScrollToItemChanged(newValue);
                },
                propertyChanging: null,
                defaultValueCreator: null,
                coerceValue: null);
        public static readonly BindableProperty ItemTappedCommandProperty =
            BindableProperty.Create("ItemTappedCommand",
                typeof(ICommand),
                typeof(ExtendedCollectionView),
                default(ICommand));
        /// <summary>
        /// Holds the caller's header template. The base GroupHeaderTemplate, which the new property
        /// below hides, receives either this template unchanged or a wrapper that builds from it.
        /// </summary>
        public static BindableProperty GroupHeaderTemplateProperty =
            BindableProperty.Create("GroupHeaderTemplate",
                typeof(DataTemplate),
                typeof(ExtendedCollectionView),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindableObject, oldValue, newValue) =>
                {
                    ((ExtendedCollectionView)bindableObject).UpdateGroupHeaderTemplate();
                });
        /// <summary>
        /// Changes here rerun the header update, so IsCollapsible, ItemsSource and
        /// GroupHeaderTemplate can be set in any order and the wrapper is built once all three are
        /// present.
        /// </summary>
        public static BindableProperty IsCollapsibleProperty =
            BindableProperty.Create("IsCollapsible",
                typeof(bool),
                typeof(ExtendedCollectionView),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindableObject, oldValue, newValue) =>
                {
                    ((ExtendedCollectionView)bindableObject).UpdateGroupHeaderTemplate();
                });

        public ExtendedCollectionView()
        {
            Initialize();
        }

        /// <summary>
        /// The command factory must be resolved here, before GroupTappedCommand is first read,
        /// because that lazy property creates its command through the factory.
        /// </summary>
        private void Initialize()
        {
            _commandFactory = CommonServiceLocator.ServiceLocator.Current.GetInstance<ICommandFactory>();
            SelectionMode = SelectionMode.Single;
            SelectionChanged += OnSelectionChanged;
            PropertyChanged += OnPropertyChanged;
        }
        public ScrollToItem ScrollToItem
        {
            get => (ScrollToItem)GetValue(ScrollToItemProperty);
            set => SetValue(ScrollToItemProperty, value);
        }
        public ICommand ItemTappedCommand
        {
            get => (ICommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }
        public bool IsCollapsible
        {
            get => (bool)GetValue(IsCollapsibleProperty);
            set => SetValue(IsCollapsibleProperty, value);
        }
        public new DataTemplate GroupHeaderTemplate
        {
            get => (DataTemplate)GetValue(GroupHeaderTemplateProperty);
            set => SetValue(GroupHeaderTemplateProperty, value);
        }
        /// <summary>
        /// Created once and shared by every header that the wrapper template builds. Its parameter
        /// is the header view itself.
        /// </summary>
        private ICommand GroupTappedCommand => _groupTappedCommand ?? (_groupTappedCommand = _commandFactory.CreateCommand<View>(view =>
        {
            var item = (ICollapsibleListGroup)view?.BindingContext;
            // After a rebuild, a header's BindingContext is a new wrapper group, not the cached
            // one, so the cached group is found by Name. With duplicate names, only the first
            // match is toggled. A null view or an unknown name changes nothing.
            var vmItem = _items.FirstOrDefault(x => x.Name == item?.Name);
            if (vmItem != null)
            {
                vmItem.IsExpanded = !vmItem.IsExpanded;
                UpdateListContent();
            }
        }));

        /// <summary>
        /// This also fires for the internal rebuild's assignment. In that case _internalUpdate is
        /// true and IsCollapsible is true, so neither branch of the header update runs.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == "ItemsSource"))
            {
                UpdateGroupHeaderTemplate();
            }
        }

        public void Dispose()
        {
            SelectionChanged -= OnSelectionChanged;
            PropertyChanged -= OnPropertyChanged;
        }
        /// <summary>
        /// Selection is used only as a tap signal. The first selected item is passed to the command
        /// and the selection is cleared at once.
        /// </summary>
        protected void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.CurrentSelection == null)
            {
                return;
            }

            if (e.CurrentSelection.Count > 0)
            {
                ExecuteItemTappedCommand(e.CurrentSelection[0]);
                // Clearing lets the same item be tapped again. The SelectionChanged event that the
                // clearing raises has an empty selection, so the Count check ignores it.
                SelectedItem = null;
            }
        }

        private void ExecuteItemTappedCommand(object item)
        {
            // With no command bound, canExecute is null and nothing runs. Otherwise Execute runs
            // only when CanExecute returns true.
            var canExecute = (ItemTappedCommand?.CanExecute(item));

            if (canExecute.HasValue && canExecute.Value)
            {
                ItemTappedCommand?.Execute(item);
            }
        }

        private void OnScrollToItemChanged(object newValue)
        {
            // A null value, or a ScrollToItem without an Item, is ignored. The scroll is not
            // animated in either branch.
            if (((newValue as ScrollToItem)?.Item) == null) return;

            var stItem = (ScrollToItem)newValue;

            if (stItem.GroupItem == null)
            {
                ScrollTo(stItem.Item, null, stItem.Position, false);
            }
            else
            {
                ScrollTo(stItem.Item, stItem.GroupItem, stItem.Position, false);
            }
        }

        /// <summary>
        /// Collapsible mode needs a template, a source and IsCollapsible all set, and is skipped
        /// during an internal rebuild. Without IsCollapsible, a set template is passed through
        /// unchanged. In any other state, the base template is left untouched.
        /// </summary>
        private void UpdateGroupHeaderTemplate()
        {
            if (GroupHeaderTemplate != null && ItemsSource != null && IsCollapsible && !_internalUpdate)
            {
                _internalUpdate = false;

                // Every element of ItemsSource must implement ICollapsibleListGroup, or the cast
                // throws while ToList enumerates the source.
                _items = ItemsSource.Cast<ICollapsibleListGroup>().ToList();

                // With an empty source, the cache is cleared but no wrapper is assigned, so the
                // base class keeps whatever header template it had.
                if (_items.Count > 0)
                {
                    base.GroupHeaderTemplate = new DataTemplate(() =>
                    {
                        // The root of the caller's header template must be a Grid, or this cast
                        // throws each time a header is created.
                        var layout = (Grid)GroupHeaderTemplate.CreateContent();
                        var view = layout;

                        view.GestureRecognizers.Add(new TapGestureRecognizer
                        {
                            Command = GroupTappedCommand,
                            CommandParameter = view
                        });


                        return layout;
                    });
                }
            }
            else if (GroupHeaderTemplate != null && !IsCollapsible)
            {
                // Not collapsible: the header template is shown as it is.
                base.GroupHeaderTemplate = GroupHeaderTemplate;
            }
        }
        /// <summary>
        /// Builds a new source with one group per cached group, copying Name and IsExpanded. For
        /// example, with A expanded holding 3 items and B collapsed holding 2, A gets 3 items and B
        /// gets 0. Tapping B then sets its IsExpanded flag, and the next rebuild gives B its 2
        /// items.
        /// </summary>
        private void UpdateListContent()
        {
            var list = new ObservableCollection<ICollapsibleListGroup>();

            foreach (var item in _items)
            {
                // A collapsed group is still added, but empty, so its header stays visible and can
                // be tapped to expand it again.
                ICollapsibleListGroup group = new CollapsibleGroupListViewModel<PairViewModel>(item.Name, item.IsExpanded);
                if (group.IsExpanded)
                {
                    foreach (var o in item)
                    {
                        group.Add(o);
                    }
                }

                list.Add(group);
            }

            // Marks this ItemsSource change as internal so the header update skips re-reading
            // the rebuilt, partly empty groups into the cache; a later source from the caller is read.
            _internalUpdate = true;
            ItemsSource = list;
            _internalUpdate = false;
        }
    }
}
