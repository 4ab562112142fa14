// Stand-in for Telerik UI for MAUI, written for this build (not the published library).
// RadToolbar: only the overflow menu parts that the app's CustomRadToolbar reads.
using System.Collections.ObjectModel;

namespace Telerik.Maui.Controls;

public enum ToolbarButtonVisibilityMode
{
    Default,
    Visible,
    Collapsed,
}

public class RadToolbar : View
{
    public static readonly BindableProperty IsOverflowMenuButtonVisibleProperty =
        BindableProperty.Create(nameof(IsOverflowMenuButtonVisible), typeof(bool), typeof(RadToolbar), true);

    public static readonly BindableProperty OverflowMenuButtonVisibilityProperty =
        BindableProperty.Create(nameof(OverflowMenuButtonVisibility), typeof(ToolbarButtonVisibilityMode), typeof(RadToolbar), ToolbarButtonVisibilityMode.Default);

    public RadToolbar()
    {
        OverflowItems = new ObservableCollection<RadToolbarItem>();
    }

    public bool IsOverflowMenuButtonVisible
    {
        get => (bool)GetValue(IsOverflowMenuButtonVisibleProperty);
        set => SetValue(IsOverflowMenuButtonVisibleProperty, value);
    }

    public ToolbarButtonVisibilityMode OverflowMenuButtonVisibility
    {
        get => (ToolbarButtonVisibilityMode)GetValue(OverflowMenuButtonVisibilityProperty);
        set => SetValue(OverflowMenuButtonVisibilityProperty, value);
    }

    /// <summary>The items shown in the overflow menu.</summary>
    public ObservableCollection<RadToolbarItem> OverflowItems { get; }
}

/// <summary>
/// An item of a RadToolbar (named so, not ToolbarItem, to stay clear of MAUI's ToolbarItem in
/// files that import both namespaces).
/// </summary>
public class RadToolbarItem : View
{
}
