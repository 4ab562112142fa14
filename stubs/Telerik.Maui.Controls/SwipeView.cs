// Stand-in for Telerik UI for MAUI, written for this build (not the published library).
// RadSwipeView: content with swipe items behind it (RightItems). The swipe items are buttons whose
// Invoked command runs when they are clicked or Invoke()d.
// SwipeItem and SwipeItems live in Telerik.Maui.Controls.Swipe, apart from MAUI's types of the same
// names, so files importing Telerik.Maui.Controls stay unambiguous.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;

namespace Telerik.Maui.Controls
{
    using SwipeItems = Telerik.Maui.Controls.Swipe.SwipeItems;

    public class RadSwipeView : ContentView
    {
        public static readonly BindableProperty RightItemsProperty =
            BindableProperty.Create(nameof(RightItems), typeof(SwipeItems), typeof(RadSwipeView),
                propertyChanged: (b, o, n) => ((RadSwipeView)b).OnRightItemsChanged((SwipeItems)o, (SwipeItems)n));

        public static readonly BindableProperty AnimationDurationProperty =
            BindableProperty.Create(nameof(AnimationDuration), typeof(int), typeof(RadSwipeView), 250);

        public static readonly BindableProperty AnimationEasingProperty =
            BindableProperty.Create(nameof(AnimationEasing), typeof(Easing), typeof(RadSwipeView), Easing.Linear);

        /// <summary>The items revealed by swiping the content to the left.</summary>
        public SwipeItems RightItems
        {
            get => (SwipeItems)GetValue(RightItemsProperty);
            set => SetValue(RightItemsProperty, value);
        }

        /// <summary>Length of the swipe animation in milliseconds.</summary>
        public int AnimationDuration
        {
            get => (int)GetValue(AnimationDurationProperty);
            set => SetValue(AnimationDurationProperty, value);
        }

        public Easing AnimationEasing
        {
            get => (Easing)GetValue(AnimationEasingProperty);
            set => SetValue(AnimationEasingProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (RightItems != null)
            {
                SetInheritedBindingContext(RightItems, BindingContext);
            }
        }

        // The items get this view as Parent (so RelativeSource AncestorType finds the view and
        // what holds it) but are not added as logical children: ContentView clears those when
        // its Content is set.
        private void OnRightItemsChanged(SwipeItems oldItems, SwipeItems newItems)
        {
            if (oldItems != null)
            {
                oldItems.Parent = null;
            }

            if (newItems != null)
            {
                newItems.Parent = this;
                SetInheritedBindingContext(newItems, BindingContext);
            }
        }
    }
}

namespace Telerik.Maui.Controls.Swipe
{
    /// <summary>A set of swipe items (its XAML content); they are its logical children.</summary>
    [ContentProperty(nameof(Items))]
    public class SwipeItems : Element
    {
        public SwipeItems()
        {
            var items = new ObservableCollection<SwipeItem>();
            items.CollectionChanged += OnItemsChanged;
            Items = items;
        }

        public ObservableCollection<SwipeItem> Items { get; }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ClearLogicalChildren();
            }

            foreach (SwipeItem item in e.OldItems ?? Array.Empty<SwipeItem>())
            {
                RemoveLogicalChild(item);
            }

            foreach (SwipeItem item in e.NewItems ?? Array.Empty<SwipeItem>())
            {
                AddLogicalChild(item);
            }
        }
    }

    /// <summary>A swipe item: a button whose click runs its Invoked command.</summary>
    public class SwipeItem : Button
    {
        public static readonly BindableProperty InvokedProperty =
            BindableProperty.Create(nameof(Invoked), typeof(SwipeItemInvokedCommand), typeof(SwipeItem),
                propertyChanged: (b, o, n) => ((SwipeItem)b).OnInvokedChanged((Element)o, (Element)n));

        public SwipeItem()
        {
            Clicked += (sender, e) => Invoke();
        }

        /// <summary>The command run when the item is invoked.</summary>
        public SwipeItemInvokedCommand Invoked
        {
            get => (SwipeItemInvokedCommand)GetValue(InvokedProperty);
            set => SetValue(InvokedProperty, value);
        }

        /// <summary>What a tap on the revealed item does: runs Invoked (if the item is enabled).</summary>
        public void Invoke()
        {
            if (IsEnabled)
            {
                Invoked?.Execute();
            }
        }

        private void OnInvokedChanged(Element oldValue, Element newValue)
        {
            // As a logical child the command finds this item as its ancestor (RelativeSource
            // AncestorType) and takes its BindingContext.
            if (oldValue != null)
            {
                RemoveLogicalChild(oldValue);
            }

            if (newValue != null)
            {
                AddLogicalChild(newValue);
            }
        }
    }

    /// <summary>The command of a swipe item, with its parameter.</summary>
    public class SwipeItemInvokedCommand : Element
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(SwipeItemInvokedCommand));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(SwipeItemInvokedCommand));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>Runs Command with CommandParameter, if it can execute.</summary>
        public void Execute()
        {
            var parameter = CommandParameter;
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
