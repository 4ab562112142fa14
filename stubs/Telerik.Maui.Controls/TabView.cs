// Stand-in for Telerik UI for MAUI, written for this build (not the published library).
// RadTabView: a list of TabViewItems (its XAML content) of which SelectedIndex is the one on show;
// the items are its logical children, so they and their content take its BindingContext.
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Telerik.Maui.Controls;

public enum TabViewHeaderPosition
{
    Top,
    Bottom,
}

[ContentProperty(nameof(Items))]
public class RadTabView : View
{
    public static readonly BindableProperty SelectedIndexProperty =
        BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(RadTabView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadTabView)b).OnSelectedIndexChanged());

    /// <summary>
    /// HeaderPosition, HeaderItemStyle and HeaderItemTemplate are only stored in this stub, which
    /// lays out no header strip, whereas Telerik's tab view places and styles its tab headers with
    /// them.
    /// </summary>
    public static readonly BindableProperty HeaderPositionProperty =
        BindableProperty.Create(nameof(HeaderPosition), typeof(TabViewHeaderPosition), typeof(RadTabView), TabViewHeaderPosition.Top);

    public static readonly BindableProperty HeaderItemStyleProperty =
        BindableProperty.Create(nameof(HeaderItemStyle), typeof(Style), typeof(RadTabView));

    public static readonly BindableProperty HeaderItemTemplateProperty =
        BindableProperty.Create(nameof(HeaderItemTemplate), typeof(ControlTemplate), typeof(RadTabView));

    public RadTabView()
    {
        var items = new ObservableCollection<TabViewItem>();
        items.CollectionChanged += OnItemsChanged;
        Items = items;
    }

    /// <summary>Raised whenever SelectedIndex changes.</summary>
    public event EventHandler SelectionChanged;

    public ObservableCollection<TabViewItem> Items { get; }

    public int SelectedIndex
    {
        get => (int)GetValue(SelectedIndexProperty);
        set => SetValue(SelectedIndexProperty, value);
    }

    /// <summary>The item at SelectedIndex, or null.</summary>
    public TabViewItem SelectedItem =>
        SelectedIndex >= 0 && SelectedIndex < Items.Count ? Items[SelectedIndex] : null;

    public TabViewHeaderPosition HeaderPosition
    {
        get => (TabViewHeaderPosition)GetValue(HeaderPositionProperty);
        set => SetValue(HeaderPositionProperty, value);
    }

    public Style HeaderItemStyle
    {
        get => (Style)GetValue(HeaderItemStyleProperty);
        set => SetValue(HeaderItemStyleProperty, value);
    }

    public ControlTemplate HeaderItemTemplate
    {
        get => (ControlTemplate)GetValue(HeaderItemTemplateProperty);
        set => SetValue(HeaderItemTemplateProperty, value);
    }

    private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            ClearLogicalChildren();
        }

        foreach (TabViewItem item in e.OldItems ?? Array.Empty<TabViewItem>())
        {
            RemoveLogicalChild(item);
        }

        foreach (TabViewItem item in e.NewItems ?? Array.Empty<TabViewItem>())
        {
            AddLogicalChild(item);
        }

        UpdateIsSelected();
        OnPropertyChanged(nameof(SelectedItem));
    }

    private void OnSelectedIndexChanged()
    {
        UpdateIsSelected();
        OnPropertyChanged(nameof(SelectedItem));
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    private void UpdateIsSelected()
    {
        for (var i = 0; i < Items.Count; i++)
        {
            Items[i].IsSelected = i == SelectedIndex;
        }
    }
}

/// <summary>A tab: its header (HeaderText, ImageSource) and its content.</summary>
public class TabViewItem : ContentView
{
    public static readonly BindableProperty HeaderTextProperty =
        BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(TabViewItem));

    public static readonly BindableProperty ImageSourceProperty =
        BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(TabViewItem));

    public static readonly BindableProperty IsSelectedProperty =
        BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false);

    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    public ImageSource ImageSource
    {
        get => (ImageSource)GetValue(ImageSourceProperty);
        set => SetValue(ImageSourceProperty, value);
    }

    /// <summary>Set by the RadTabView: true for the item at its SelectedIndex.</summary>
    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }
}

/// <summary>Base of the tab view's parts (header items); holds the border colour they show.</summary>
public class TabViewContentBase : ContentView
{
    public static readonly BindableProperty BorderColorProperty =
        BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(TabViewContentBase));

    public Color BorderColor
    {
        get => (Color)GetValue(BorderColorProperty);
        set => SetValue(BorderColorProperty, value);
    }
}

/// <summary>A tab header, the target of RadTabView.HeaderItemStyle and HeaderItemTemplate.</summary>
public class TabViewHeaderItem : TabViewContentBase
{
    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabViewHeaderItem));

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }
}
