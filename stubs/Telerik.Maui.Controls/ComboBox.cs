// Stand-in for Telerik UI for MAUI, written for this build (not the published library).
// RadComboBox: a selection control without drawing; the host picks an item by setting SelectedItem
// or through SelectFromDropDown.
using System.Collections;
using System.Reflection;

namespace Telerik.Maui.Controls;

public class RadComboBox : View
{
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadComboBox));

    public static readonly BindableProperty SelectedItemProperty =
        BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadComboBox), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((RadComboBox)b).OnSelectedItemChanged(o, n));

    public static readonly BindableProperty DisplayMemberPathProperty =
        BindableProperty.Create(nameof(DisplayMemberPath), typeof(string), typeof(RadComboBox));

    public static readonly BindableProperty IsClearButtonVisibleProperty =
        BindableProperty.Create(nameof(IsClearButtonVisible), typeof(bool), typeof(RadComboBox), true);

    /// <summary>
    /// ItemTemplate, SelectedItemTemplate and SelectionBoxTemplate are only stored in this stub,
    /// since nothing is drawn, whereas Telerik's control draws its items with them.
    /// </summary>
    public static readonly BindableProperty ItemTemplateProperty =
        BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RadComboBox));

    public static readonly BindableProperty SelectedItemTemplateProperty =
        BindableProperty.Create(nameof(SelectedItemTemplate), typeof(DataTemplate), typeof(RadComboBox));

    public static readonly BindableProperty SelectionBoxTemplateProperty =
        BindableProperty.Create(nameof(SelectionBoxTemplate), typeof(DataTemplate), typeof(RadComboBox));

    public static readonly BindableProperty PlaceholderProperty =
        BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(RadComboBox));

    public static readonly BindableProperty IsDropDownOpenProperty =
        BindableProperty.Create(nameof(IsDropDownOpen), typeof(bool), typeof(RadComboBox), false, BindingMode.TwoWay);

    /// <summary>Raised whenever SelectedItem changes.</summary>
    public event EventHandler<ComboBoxSelectionChangedEventArgs> SelectionChanged;

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public object SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    public string DisplayMemberPath
    {
        get => (string)GetValue(DisplayMemberPathProperty);
        set => SetValue(DisplayMemberPathProperty, value);
    }

    public bool IsClearButtonVisible
    {
        get => (bool)GetValue(IsClearButtonVisibleProperty);
        set => SetValue(IsClearButtonVisibleProperty, value);
    }

    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    public DataTemplate SelectedItemTemplate
    {
        get => (DataTemplate)GetValue(SelectedItemTemplateProperty);
        set => SetValue(SelectedItemTemplateProperty, value);
    }

    public DataTemplate SelectionBoxTemplate
    {
        get => (DataTemplate)GetValue(SelectionBoxTemplateProperty);
        set => SetValue(SelectionBoxTemplateProperty, value);
    }

    public string Placeholder
    {
        get => (string)GetValue(PlaceholderProperty);
        set => SetValue(PlaceholderProperty, value);
    }

    public bool IsDropDownOpen
    {
        get => (bool)GetValue(IsDropDownOpenProperty);
        set => SetValue(IsDropDownOpenProperty, value);
    }

    /// <summary>The text shown for an item: its DisplayMemberPath value, or the item itself.</summary>
    public string GetDisplayText(object item) => PropertyPath.GetText(item, DisplayMemberPath);

    /// <summary>
    /// What a tap on an item of the open drop-down does: the drop-down opens and closes, and the
    /// item becomes SelectedItem.
    /// </summary>
    public void SelectFromDropDown(object item)
    {
        // IsDropDownOpen is only a flag in this stub and no list appears, unlike Telerik's
        // control, which shows its drop-down list while it is true.
        IsDropDownOpen = true;
        IsDropDownOpen = false;
        SelectedItem = item;
    }

    private void OnSelectedItemChanged(object oldValue, object newValue)
    {
        // This stub has only single selection, so AddedItems and RemovedItems each hold at most
        // one item, whereas Telerik's control also has a multiple selection mode where they can
        // hold more.
        var added = newValue == null ? Array.Empty<object>() : new[] { newValue };
        var removed = oldValue == null ? Array.Empty<object>() : new[] { oldValue };
        SelectionChanged?.Invoke(this, new ComboBoxSelectionChangedEventArgs(added, removed));
    }
}

public class ComboBoxSelectionChangedEventArgs : EventArgs
{
    public ComboBoxSelectionChangedEventArgs(IList<object> addedItems, IList<object> removedItems)
    {
        AddedItems = addedItems;
        RemovedItems = removedItems;
    }

    public IList<object> AddedItems { get; }

    public IList<object> RemovedItems { get; }
}

/// <summary>Reads a (dotted) property path of an item by reflection.</summary>
internal static class PropertyPath
{
    public static object GetValue(object item, string path)
    {
        if (item == null || string.IsNullOrEmpty(path))
        {
            return item;
        }

        object value = item;
        foreach (var name in path.Split('.'))
        {
            if (value == null)
            {
                return null;
            }

            var property = value.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            if (property == null)
            {
                return null;
            }

            value = property.GetValue(value);
        }

        return value;
    }

    public static string GetText(object item, string path) => GetValue(item, path)?.ToString() ?? string.Empty;
}
