// Stand-in for the phone's screen, written for this build: nothing is drawn; after each step the page on
// top is printed as text (what a person would see), with the AutomationIds where there are.
using System.Collections;
using System.Globalization;
using System.Text;
using CommunityToolkit.Maui.Views;
using SkiaSharp.Views.Maui.Controls;
using Telerik.Maui.Controls;
using TelerikSwipeItem = Telerik.Maui.Controls.Swipe.SwipeItem;
using ZXing.Net.Maui.Controls;

namespace ZalreTia.Host;

/// <summary>One thing on the screen: what it is, the texts it shows (by which it can be named) and where it sits.</summary>
sealed class Node
{
    public string Kind;
    public Element Element;
    public string Id;
    public List<string> Texts = new();
    public string Shown;
    public int Depth;
    public bool Hidden;
    public Element Owner;
    public object Item;
    public Node ItemLine;
}

partial class Phone
{
    // Realized item templates per list, so a view keeps its state from one step to the next.
    readonly Dictionary<Element, Dictionary<object, View>> _items = new();
    readonly Dictionary<Element, (Element Owner, object Item)> _itemRoots = new();

    /// <summary>The page a person sees: the top of the modal stack, else the window's page, down to the shown leaf.</summary>
    Page TopPage() => _window.Navigation.ModalStack.LastOrDefault() ?? _window.Page;

    /// <summary>
    /// On a phone, a presented FlyoutPage slides its flyout over the detail, and part of the detail
    /// stays in sight; here only the flyout is read while it is presented, and the detail is not.
    /// </summary>
    static Page Leaf(Page page) => page switch
    {
        NavigationPage n when n.CurrentPage != null => Leaf(n.CurrentPage),
        TabbedPage t when t.CurrentPage != null => Leaf(t.CurrentPage),
        FlyoutPage f => f.IsPresented ? f.Flyout : Leaf(f.Detail),
        Shell s when s.CurrentPage != null => s.CurrentPage,
        _ => page,
    };

    /// <summary>Everything on the screen, in reading order.</summary>
    List<Node> Look()
    {
        var nodes = new List<Node>();
        var top = TopPage();
        if (top == null)
            return nodes;
        var leaf = Leaf(top);

        for (Element e = leaf; e != null && e != _window; e = e.Parent)
            if (e is TabbedPage tabbed)
                for (var i = 0; i < tabbed.Children.Count; i++)
                    Add(nodes, "tab", tabbed.Children[i], 0, "[" + tabbed.Children[i].Title + "]", tabbed.Children[i].Title, tabbed.Children[i] == tabbed.CurrentPage ? "(shown)" : null).Owner = tabbed;

        if (NavigationPage.GetHasNavigationBar(leaf))
            for (Element e = leaf; e != null && e != _window; e = e.Parent)
                if (e is Page p)
                    foreach (var t in p.ToolbarItems)
                        Add(nodes, "toolbar", t, 0, "[" + (t.Text ?? ImageText(t.IconImageSource)) + "]", t.Text ?? ImageText(t.IconImageSource), t.Order == ToolbarItemOrder.Secondary ? "(menu)" : null, t.IsEnabled ? null : "(disabled)");

        Walk(nodes, leaf, 0);
        return nodes;
    }

    void Walk(List<Node> nodes, Element e, int depth)
    {
        if (e is VisualElement { IsVisible: false })
            return;
        // Nothing is measured here: what has no size yet takes the screen's, as a page and the views filling it do.
        if (e is VisualElement { Width: <= 0 } unsized)
            unsized.Layout(new Rect(0, 0, DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density,
                DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density));
        var disabled = e is VisualElement { IsEnabled: false } ? "(disabled)" : null;
        switch (e)
        {
            case Label l:
                var text = l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;
                if (!string.IsNullOrEmpty(text) || l.AutomationId != null)
                    Add(nodes, "label", l, depth, Tappable(l) ? Q(text) + " (tap)" : Q(text), text);
                return;
            case TelerikSwipeItem s:
                Add(nodes, "swipe", s, depth, "[" + s.Text + "]", s.Text, disabled);
                return;
            case SwipeItem s:
                Add(nodes, "swipe", s, depth, "[" + s.Text + "]", s.Text, s.IsEnabled ? null : "(disabled)");
                return;
            case Button b:
                Add(nodes, "button", b, depth, "[" + (b.Text ?? ImageText(b.ImageSource)) + "]", b.Text, disabled);
                return;
            case Image img:
                if (img.Source != null)
                    Add(nodes, "image", img, depth, "[" + ImageText(img.Source) + "]" + (Tappable(img) ? " (tap)" : ""), ImageText(img.Source), disabled);
                return;
            case ImageButton ib:
                Add(nodes, "button", ib, depth, "[" + ImageText(ib.Source) + "]", null, disabled);
                return;
            case SearchBar sb:
                Add(nodes, "search", sb, depth, Q(sb.Text) + Placeholder(sb.Placeholder), sb.Placeholder, disabled);
                return;
            case Entry en:
                Add(nodes, "entry", en, depth, (en.IsPassword ? Q(new string('•', en.Text?.Length ?? 0)) : Q(en.Text)) + Placeholder(en.Placeholder), en.Placeholder, disabled);
                return;
            case Editor ed:
                Add(nodes, "editor", ed, depth, Q(ed.Text) + Placeholder(ed.Placeholder), ed.Placeholder, disabled);
                return;
            case Picker p:
                Add(nodes, "picker", p, depth, Choices(p.Title, p.Items, p.SelectedIndex), p.Title, disabled);
                return;
            case DatePicker dp:
                // The date is printed as yyyy-MM-dd whatever the picker's Format property says,
                // while the platform picker formats its text with Format, which is
                // culture-dependent by default.
                Add(nodes, "date", dp, depth, dp.Date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "(none)", null, disabled);
                return;
            case TimePicker tp:
                // Likewise the time is printed as hh:mm, ignoring the picker's Format, which the
                // platform uses for the text it shows.
                Add(nodes, "time", tp, depth, tp.Time?.ToString(@"hh\:mm") ?? "(none)", null, disabled);
                return;
            case Switch sw:
                Add(nodes, "switch", sw, depth, sw.IsToggled ? "on" : "off", null, disabled);
                return;
            case CheckBox cb:
                Add(nodes, "checkbox", cb, depth, cb.IsChecked ? "[x]" : "[ ]", null, disabled);
                return;
            case RadioButton rb:
                Add(nodes, "radio", rb, depth, (rb.IsChecked ? "(o) " : "( ) ") + Q(rb.Content?.ToString()), rb.Content?.ToString(), disabled);
                return;
            case Slider sl:
                Add(nodes, "slider", sl, depth, $"{sl.Value.ToString(CultureInfo.InvariantCulture)} ({sl.Minimum.ToString(CultureInfo.InvariantCulture)}..{sl.Maximum.ToString(CultureInfo.InvariantCulture)})", null, disabled);
                return;
            case ActivityIndicator ai:
                if (ai.IsRunning)
                    Add(nodes, "busy", ai, depth, "(working)");
                return;
            case RadComboBox combo:
                var comboItems = (combo.ItemsSource ?? Array.Empty<object>()).Cast<object>().ToList();
                Add(nodes, "combo", combo, depth, Choices(combo.Placeholder, comboItems.Select(combo.GetDisplayText).ToList(), comboItems.IndexOf(combo.SelectedItem)), combo.Placeholder, disabled);
                return;
            case RadAutoComplete auto:
                Add(nodes, "autocomplete", auto, depth, Q(auto.Text) + Placeholder(auto.Placeholder)
                    + (auto.FilteredItems.Count > 0 ? " suggestions: " + string.Join(" | ", auto.FilteredItems.Select(auto.GetDisplayText)) : ""), auto.Placeholder, disabled);
                return;
            case RadNumericInput number:
                Add(nodes, "number", number, depth, Q(number.DisplayText), null, disabled);
                return;
            case RadDatePicker rdp:
                Add(nodes, "date", rdp, depth, rdp.Date?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "(none)" + Placeholder(rdp.Placeholder), rdp.Placeholder, disabled);
                return;
            case RadTimePicker rtp:
                Add(nodes, "time", rtp, depth, rtp.Time?.ToString(@"hh\:mm") ?? "(none)" + Placeholder(rtp.Placeholder), rtp.Placeholder, disabled);
                return;
            case CameraBarcodeReaderView camera:
                Add(nodes, "camera", camera, depth, camera.IsDetecting ? "(scanning: scan <code>)" : "(not scanning)");
                return;
            case DrawingView drawing:
                Add(nodes, "drawing", drawing, depth, $"({drawing.Lines?.Count ?? 0} strokes)", null, disabled);
                return;
            case SKCanvasView canvas:
                Add(nodes, "canvas", canvas, depth, canvas.EnableTouchEvents ? "(touch)" : "");
                return;
            case RadTabView tabs:
                for (var i = 0; i < tabs.Items.Count; i++)
                    Add(nodes, "tab", tabs.Items[i], depth, "[" + tabs.Items[i].HeaderText + "]", tabs.Items[i].HeaderText, i == tabs.SelectedIndex ? "(shown)" : null).Owner = tabs;
                if (tabs.SelectedItem != null)
                    Walk(nodes, tabs.SelectedItem.Content, depth + 1);
                return;
            case RadSwipeView swipe:
                Walk(nodes, swipe.Content, depth);
                foreach (var item in swipe.RightItems?.Items ?? new())
                    Walk(nodes, item, depth + 1);
                return;
            case SwipeView swipe:
                Walk(nodes, swipe.Content, depth);
                foreach (var item in new[] { swipe.LeftItems, swipe.RightItems, swipe.TopItems, swipe.BottomItems }.Where(i => i != null).SelectMany(i => i.OfType<SwipeItem>()))
                    Walk(nodes, item, depth + 1);
                return;
            case ItemsView list:
                WalkItems(nodes, list, depth);
                return;
            case RadSlideView slide:
                Add(nodes, "slides", slide, depth, "");
                if (slide.CurrentItem != null && slide.ItemTemplate != null)
                    WalkItem(nodes, slide, slide.CurrentItem, slide.ItemTemplate, depth + 1, "slide");
                return;
        }

        if (e is RefreshView refresh)
            Add(nodes, "refresh", refresh, depth, refresh.IsRefreshing ? "(refreshing)" : "(pull to refresh)", null, disabled);
        if (e is View { AutomationId: not null } tappable && Tappable(tappable))
            Add(nodes, "area", tappable, depth, "(tap)");
        foreach (var child in Children(e))
            Walk(nodes, child, depth);
    }

    /// <summary>A spinner turns on the page on top: the app says it is still working.</summary>
    bool Spinning()
    {
        var top = TopPage();
        return top != null && Spins(Leaf(top));
    }

    static bool Spins(Element e) =>
        e is ActivityIndicator { IsRunning: true, IsVisible: true } || (e is not VisualElement { IsVisible: false } && Children(e).Any(Spins));

    static IEnumerable<Element> Children(Element e) =>
        e is IVisualTreeElement v ? v.GetVisualChildren().OfType<Element>() : Enumerable.Empty<Element>();

    /// <summary>A CollectionView or CarouselView: its items as their templates show them.</summary>
    void WalkItems(List<Node> nodes, ItemsView list, int depth)
    {
        var source = list.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
        var grouped = list is GroupableItemsView { IsGrouped: true } g ? g : null;
        var carousel = list as CarouselView;
        var count = grouped != null ? source.Sum(s => (s as IEnumerable)?.Cast<object>().Count() ?? 0) : source.Count;
        Add(nodes, "list", list, depth, $"({count} items)");

        var seen = new HashSet<object>();
        if (source.Count == 0)
        {
            if (list.EmptyView is View emptyView)
                Walk(nodes, emptyView, depth + 1);
            else if (list.EmptyView != null && list.EmptyViewTemplate != null)
                WalkItem(nodes, list, list.EmptyView, list.EmptyViewTemplate, depth + 1, "empty", seen);
            else if (list.EmptyView != null)
                Add(nodes, "empty", list, depth + 1, Q(list.EmptyView.ToString()), list.EmptyView.ToString());
        }
        else if (carousel != null)
        {
            // Only one item of a CarouselView is read here: its CurrentItem, or the first item
            // when CurrentItem is null. On the platform, parts of the neighbouring items can also
            // be in sight when peek area insets are set.
            var current = carousel.CurrentItem ?? source[0];
            WalkItem(nodes, list, current, list.ItemTemplate, depth + 1, $"item {source.IndexOf(current) + 1}/{source.Count}", seen);
        }
        else if (grouped != null)
        {
            foreach (var group in source)
            {
                if (grouped.GroupHeaderTemplate != null)
                    WalkItem(nodes, list, group, grouped.GroupHeaderTemplate, depth + 1, "group", seen);
                foreach (var item in (group as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>())
                    WalkItem(nodes, list, item, list.ItemTemplate, depth + 2, "-", seen);
            }
        }
        else
        {
            // Every item in the source has its template realized and read, not just the ones that
            // would fit on the screen. The Android CollectionView creates views only for items
            // scrolled into sight, so the whole list prints at once, however long it is.
            foreach (var item in source)
                WalkItem(nodes, list, item, list.ItemTemplate, depth + 1, "-", seen);
        }

        // Views of items no longer in the list go, as the platform recycles them.
        if (_items.TryGetValue(list, out var views))
            foreach (var gone in views.Keys.Where(k => !seen.Contains(k)).ToList())
            {
                list.RemoveLogicalChild(views[gone]);
                _itemRoots.Remove(views[gone]);
                views.Remove(gone);
            }
    }

    /// <summary>One item: its template realized with the item as BindingContext; labels only go on one line.</summary>
    void WalkItem(List<Node> nodes, Element owner, object item, DataTemplate template, int depth, string kind, HashSet<object> seen = null)
    {
        seen?.Add(item);
        var selected = owner is SelectableItemsView s && (Equals(s.SelectedItem, item) || (s.SelectedItems?.Contains(item) ?? false)) ? " (selected)" : "";
        if (template == null)
        {
            Add(nodes, kind, owner, depth, Q(item?.ToString()) + selected, item?.ToString()).Item = item;
            return;
        }

        var view = Realize(owner, item, template);
        var inner = new List<Node>();
        Walk(inner, view, depth + 1);
        var line = Add(nodes, kind, view, depth, "", null);
        line.Owner = owner;
        line.Item = item;
        foreach (var n in inner)
            n.ItemLine ??= line;
        if (inner.All(n => n.Kind is "label" or "button" or "swipe" or "area"))
        {
            line.Shown = string.Join(" | ", inner.Select(n => (n.Kind is "swipe" or "area" ? n.Kind + " " : "") + n.Shown + Id(n))) + selected;
            inner.ForEach(n => n.Hidden = true);
        }
        else
        {
            line.Shown = selected.Trim();
        }
        nodes.AddRange(inner);
    }

    View Realize(Element owner, object item, DataTemplate template)
    {
        if (!_items.TryGetValue(owner, out var views))
            _items[owner] = views = new();
        if (views.TryGetValue(item, out var view))
            return view;

        if (template is DataTemplateSelector selector)
            template = selector.SelectTemplate(item, owner);
        var content = template.CreateContent();
        view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = (content as TextCell)?.Text ?? item?.ToString() };
        owner.AddLogicalChild(view);
        view.BindingContext = item;
        views[item] = view;
        _itemRoots[view] = (owner, item);
        return view;
    }

    /// <summary>A node shown as <paramref name="shown"/> and its <paramref name="flags"/>, named by <paramref name="text"/>.</summary>
    static Node Add(List<Node> nodes, string kind, Element e, int depth, string shown, string text = null, params string[] flags)
    {
        var node = new Node { Kind = kind, Element = e, Id = e.AutomationId, Depth = depth, Shown = shown };
        if (!string.IsNullOrEmpty(text))
            node.Texts.AddRange(new[] { text, Visible(text) }.Distinct());
        foreach (var flag in flags.Where(f => f != null))
            node.Shown += " " + flag;
        nodes.Add(node);
        return node;
    }

    /// <summary>
    /// Only a TapGestureRecognizer marks a view as one that can be tapped; views with other gesture
    /// recognizers are not flagged.
    /// </summary>
    static bool Tappable(View v) => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

    static string Placeholder(string placeholder) => string.IsNullOrEmpty(placeholder) ? "" : $" (placeholder {Q(placeholder)})";

    static string Choices(string title, IList<string> items, int selected) =>
        (string.IsNullOrEmpty(title) ? "" : Q(title) + ": ")
        + string.Join(" | ", items.Select((item, i) => i == selected ? "*" + item + "*" : item))
        + (selected < 0 ? " (none picked)" : "");

    static string ImageText(ImageSource source) => source switch
    {
        FontImageSource f => Visible(f.Glyph),
        FileImageSource f => f.File,
        null => "",
        _ => source.GetType().Name,
    };

    /// <summary>A text in quotes; icon-font glyphs (private use characters) as their code.</summary>
    static string Q(string text) => "\"" + Visible(text ?? "").Replace("\n", "\\n") + "\"";

    static string Visible(string text)
    {
        var sb = new StringBuilder();
        foreach (var c in text ?? "")
            sb.Append(c >= '\uE000' && c <= '\uF8FF' ? $"<U+{(int)c:X4}>" : c.ToString());
        return sb.ToString();
    }

    /// <summary>Prints the page on top, its toolbar and contents, and any open dialog.</summary>
    void Print()
    {
        AttachHandlers();
        var top = TopPage();
        var sb = new StringBuilder();
        if (top == null)
        {
            Console.WriteLine("=== (no page)");
            return;
        }
        var leaf = Leaf(top);
        var modal = _window.Navigation.ModalStack.Contains(top) ? " (modal)" : "";
        var nav = leaf.Parent as NavigationPage;
        var back = nav != null && nav.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(leaf) && NavigationPage.GetHasNavigationBar(leaf) ? " <- back" : "";
        sb.AppendLine($"=== {Q(leaf.Title)} {leaf.GetType().Name}{modal}{back}{(leaf.IsBusy ? " (busy)" : "")}{(nav != null && !NavigationPage.GetHasNavigationBar(leaf) ? " (no bar)" : "")}");

        var nodes = Look();
        var toolbar = nodes.Where(n => n.Kind == "toolbar").ToList();
        if (toolbar.Count > 0)
            sb.AppendLine("  toolbar: " + string.Join("  ", toolbar.Select(n => Visible(n.Shown) + Id(n))));
        foreach (var n in nodes.Where(n => n.Kind != "toolbar" && !n.Hidden))
            sb.AppendLine(new string(' ', 2 + 2 * n.Depth) + n.Kind + (n.Shown.Length > 0 ? " " + Visible(n.Shown) : "") + Id(n));

        foreach (var prompt in _prompts)
            sb.AppendLine($"  {prompt.Kind}: {Q(prompt.Title)}{(prompt.Message != null ? " " + Q(prompt.Message) : "")} answers: {string.Join(" ", prompt.Answers.Select(a => "[" + a + "]"))}");
        if (_fileRequest != null)
            sb.AppendLine($"  {_fileRequest.Value.What}: waiting for a picture (photo <file>, or back)");
        Console.Write(sb.ToString());
        Console.Out.Flush();
    }

    static string Id(Node n) => n.Id != null ? " #" + n.Id : "";
}
