// Stand-in for Telerik UI for MAUI, written for this build (not the published library).
// RadSlideView: shows CurrentItem (one of ItemsSource) through ItemTemplate as its Content; a new
// ItemsSource starts on its first item, as the slides open on the first one.
using System.Collections;
using Telerik.Maui.Controls.SlideView;

namespace Telerik.Maui.Controls
{
    public class RadSlideView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadSlideView),
                propertyChanged: (b, o, n) => ((RadSlideView)b).OnItemsSourceChanged());

        public static readonly BindableProperty CurrentItemProperty =
            BindableProperty.Create(nameof(CurrentItem), typeof(object), typeof(RadSlideView), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RadSlideView)b).UpdateContent());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RadSlideView),
                propertyChanged: (b, o, n) => ((RadSlideView)b).UpdateContent());

        public static readonly BindableProperty IndicatorStyleProperty =
            BindableProperty.Create(nameof(IndicatorStyle), typeof(Style), typeof(RadSlideView));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object CurrentItem
        {
            get => GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>Style of the SlideViewIndicator (the dots showing the position).</summary>
        public Style IndicatorStyle
        {
            get => (Style)GetValue(IndicatorStyleProperty);
            set => SetValue(IndicatorStyleProperty, value);
        }

        private void OnItemsSourceChanged()
        {
            var items = ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (!items.Contains(CurrentItem))
                CurrentItem = items.FirstOrDefault();
        }

        private void UpdateContent()
        {
            var item = CurrentItem;
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            if (item == null || template == null)
            {
                Content = null;
                return;
            }

            var view = template.CreateContent() as View;
            if (view != null)
            {
                view.BindingContext = item;
            }

            Content = view;
        }
    }
}

namespace Telerik.Maui.Controls.SlideView
{
    /// <summary>The position indicator of a RadSlideView (the app only styles it).</summary>
    public class SlideViewIndicator : View
    {
    }
}
