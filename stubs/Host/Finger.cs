// Stand-in for the person's finger and keyboard, written for this build: each command does what the
// touch or key does on Android (tap, type, pick, toggle, answer a dialog, back, ...), through the
// controls' own members.
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Internals;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Telerik.Maui.Controls;
using ZalreTia.Forms.Pages.Custom;
using ZXing.Net.Maui;
using ZXing.Net.Maui.Controls;
using TelerikSwipeItem = Telerik.Maui.Controls.Swipe.SwipeItem;

namespace ZalreTia.Host;

partial class Phone
{
    const string Commands = "tap, type, pick, toggle, enter, pull, answer, scan, photo, draw, back, wait, quit";
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    /// <summary>Does one command; returns what the person should be told, or null.</summary>
    string Do(string line)
    {
        var (verb, rest) = Word(line);
        if (_prompts.Count > 0 && verb is not ("answer" or "back" or "wait" or "quit"))
            return "a dialog is open: answer it (or back)";
        if (_fileRequest != null && verb is not ("photo" or "back" or "wait" or "quit"))
            return $"the {_fileRequest.Value.What} is open: photo <file> (or back)";

        switch (verb)
        {
            case "tap": return Tap(Unquote(rest));
            case "type": { var (target, text) = Word(rest); return TypeInto(target, text); }
            case "pick": { var (target, text) = Word(rest); return Pick(target, Unquote(text)); }
            case "toggle": return Toggle(Unquote(rest));
            case "enter": return Enter(Unquote(rest));
            case "pull": return Pull(Unquote(rest));
            case "answer": return Answer(Unquote(rest));
            case "scan": return Scan(rest);
            case "photo": return Photo(Unquote(rest));
            case "draw": return Draw(rest);
            case "back": return Back();
            case "wait": return Wait(rest);
            case "quit": Quit(); return null;
            default: return "commands: " + Commands;
        }
    }

    /// <summary>Splits off the first word, or the first "quoted words".</summary>
    static (string Head, string Tail) Word(string text)
    {
        text = text.TrimStart();
        if (text.StartsWith('"'))
        {
            var end = text.IndexOf('"', 1);
            if (end > 0)
                return (text[1..end], text[(end + 1)..].Trim());
        }
        var space = text.IndexOf(' ');
        return space < 0 ? (text, "") : (text[..space], text[(space + 1)..].Trim());
    }

    static string Unquote(string text) => text.Length > 1 && text.StartsWith('"') && text.EndsWith('"') ? text[1..^1] : text;

    /// <summary>
    /// The thing on screen named <paramref name="target"/>: by AutomationId, else by its text, else (for a
    /// field) by the label just before it; the first in reading order. "A > B" looks for B in the list
    /// item that shows A.
    /// </summary>
    Node Find(string target, Func<Node, bool> accepts)
    {
        var nodes = Look();
        var scopeAt = target.IndexOf(" > ", StringComparison.Ordinal);
        if (scopeAt > 0)
        {
            var scope = Find(nodes, target[..scopeAt], _ => true);
            var item = scope?.ItemLine ?? scope;
            nodes = nodes.Where(n => Within(n, item)).ToList();
            target = target[(scopeAt + 3)..];
        }
        return Find(nodes, target, accepts);
    }

    static bool Within(Node node, Node item)
    {
        for (var n = node; n != null; n = n.ItemLine)
            if (n == item)
                return true;
        return false;
    }

    static Node Find(List<Node> nodes, string target, Func<Node, bool> accepts)
    {
        var found = nodes.FirstOrDefault(n => n.Id == target && accepts(n))
            ?? nodes.FirstOrDefault(n => n.Texts.Contains(target) && accepts(n))
            ?? nodes.FirstOrDefault(n => n.Texts.Contains(target, StringComparer.OrdinalIgnoreCase) && accepts(n));
        if (found != null)
            return found;
        for (var i = 1; i < nodes.Count; i++)
            if (accepts(nodes[i]) && nodes.Take(i).LastOrDefault(n => n.Kind == "label") is { } caption
                && caption.Texts.Contains(target, StringComparer.OrdinalIgnoreCase))
                return nodes[i];
        return null;
    }

    static Func<Node, bool> Kinds(params string[] kinds) => n => kinds.Contains(n.Kind);

    string Tap(string target)
    {
        var node = Find(target, _ => true);
        if (node == null)
            return $"nothing called {target} on the screen";
        if (node.Element is VisualElement { IsEnabled: false } || node.Element is MenuItem { IsEnabled: false })
            return $"{target} is disabled";

        switch (node.Element)
        {
            case ToolbarItem item:
                ((IMenuItemController)item).Activate();
                return null;
            case TabViewItem tab when node.Owner is RadTabView tabs:
                tabs.SelectedIndex = tabs.Items.IndexOf(tab);
                return null;
            case Page page when node.Owner is TabbedPage tabbed:
                tabbed.CurrentPage = page;
                return null;
            case TelerikSwipeItem swipe:
                swipe.Invoke();
                return null;
            case SwipeItem swipe:
                ((Microsoft.Maui.Controls.ISwipeItem)swipe).OnInvoked();
                return null;
            case Button button:
                button.SendClicked();
                return null;
            case ImageButton button:
                ((IButtonController)button).SendClicked();
                return null;
        }

        // Else the tap goes to the nearest tap gesture, or selects the list item it is in.
        for (var e = node.Element; e != null && e is not Page; e = e.Parent)
        {
            if (e is View { IsEnabled: true } view && view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is { Count: > 0 } taps)
            {
                var sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.NonPublic | BindingFlags.Instance);
                foreach (var tap in taps)
                    AppCall(() => sendTapped.Invoke(tap, new object[] { view, null }));
                return null;
            }
            if (_itemRoots.TryGetValue(e, out var root))
                return Select(root.Owner, root.Item);
        }
        return $"nothing reacts to a tap on {target}";
    }

    static string Select(Element owner, object item)
    {
        if (owner is not SelectableItemsView list || list.SelectionMode == SelectionMode.None)
            return "the list does not select items";
        if (list.SelectionMode == SelectionMode.Single)
            list.SelectedItem = item;
        else if (!list.SelectedItems.Remove(item))
            list.SelectedItems.Add(item);
        return null;
    }

    string TypeInto(string target, string text)
    {
        var node = Find(target, Kinds("entry", "editor", "search", "autocomplete", "number", "date", "time", "slider"));
        if (node == null)
            return $"no field called {target} on the screen";
        if (node.Element is VisualElement { IsEnabled: false })
            return $"{target} is disabled";

        Action typeIt;
        switch (node.Element)
        {
            case InputView input:
                // The whole text is set in one assignment, replacing what the field held.
                // TextChanged therefore fires once, not once per keystroke as with a soft
                // keyboard, and nothing is appended at a cursor.
                typeIt = () => input.Text = text;
                break;
            case RadAutoComplete auto:
                typeIt = () => auto.Text = text;
                break;
            case RadNumericInput number when text.Length == 0 || double.TryParse(text, NumberStyles.Float, Invariant, out _):
                typeIt = () => number.Value = text.Length == 0 ? null : double.Parse(text, Invariant);
                break;
            case Slider slider when double.TryParse(text, NumberStyles.Float, Invariant, out var value):
                typeIt = () =>
                {
                    ((ISliderController)slider).SendDragStarted();
                    // The slider jumps straight to the value inside a single drag start and
                    // complete pair, so no intermediate values are reported as they would be
                    // during a real drag.
                    slider.Value = value;
                    ((ISliderController)slider).SendDragCompleted();
                };
                break;
            case DatePicker picker when DateTime.TryParse(text, Invariant, DateTimeStyles.None, out var date):
                typeIt = () => picker.Date = date;
                break;
            case RadDatePicker picker when DateTime.TryParse(text, Invariant, DateTimeStyles.None, out var date):
                typeIt = () => picker.Accept(date);
                break;
            case TimePicker picker when TimeSpan.TryParse(text, Invariant, out var time):
                typeIt = () => picker.Time = time;
                break;
            case RadTimePicker picker when TimeSpan.TryParse(text, Invariant, out var time):
                typeIt = () => picker.Accept(time);
                break;
            default:
                return $"{target} does not take \"{text}\" (numbers as 1.5, dates as 2024-05-31, times as 14:30)";
        }
        Focused((View)node.Element, typeIt);
        return null;
    }

    /// <summary>The field takes the focus, is used, and loses it again (the person moves on).</summary>
    static void Focused(View view, Action use)
    {
        ((IView)view).IsFocused = true;
        use();
        ((IView)view).IsFocused = false;
    }

    string Pick(string target, string text)
    {
        var node = Find(target, Kinds("picker", "combo", "autocomplete"));
        if (node == null)
            return $"no picker called {target} on the screen";
        if (node.Element is VisualElement { IsEnabled: false })
            return $"{target} is disabled";

        switch (node.Element)
        {
            case Picker picker:
                var index = picker.Items.IndexOf(text);
                if (index < 0)
                    index = picker.Items.ToList().FindIndex(i => string.Equals(i, text, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                    return $"{target} has no item {text}";
                Focused(picker, () => picker.SelectedIndex = index);
                return null;
            case RadComboBox combo:
                var item = Match(combo.ItemsSource?.Cast<object>(), combo.GetDisplayText, text);
                if (item == null)
                    return $"{target} has no item {text}";
                Focused(combo, () => combo.SelectFromDropDown(item));
                return null;
            case RadAutoComplete auto:
                var suggestion = Match(auto.FilteredItems, auto.GetDisplayText, text);
                if (suggestion == null)
                    return $"{target} suggests no {text} (type first)";
                Focused(auto, () => auto.SelectSuggestion(suggestion));
                return null;
        }
        return null;
    }

    static object Match(IEnumerable<object> items, Func<object, string> display, string text)
    {
        var list = items?.ToList() ?? new List<object>();
        return list.FirstOrDefault(i => display(i) == text) ?? list.FirstOrDefault(i => string.Equals(display(i), text, StringComparison.OrdinalIgnoreCase));
    }

    string Toggle(string target)
    {
        var node = Find(target, Kinds("switch", "checkbox", "radio"));
        if (node == null)
            return $"no switch called {target} on the screen";
        if (node.Element is VisualElement { IsEnabled: false })
            return $"{target} is disabled";
        switch (node.Element)
        {
            case Switch s: s.IsToggled = !s.IsToggled; break;
            case CheckBox c: c.IsChecked = !c.IsChecked; break;
            case RadioButton r: r.IsChecked = true; break;
        }
        return null;
    }

    /// <summary>The keyboard's Enter (Search) key in a field.</summary>
    string Enter(string target)
    {
        var node = Find(target, Kinds("entry", "editor", "search"));
        switch (node?.Element)
        {
            case SearchBar search: ((ISearchBarController)search).OnSearchButtonPressed(); return null;
            case Entry entry: entry.SendCompleted(); return null;
            case Editor editor: editor.SendCompleted(); return null;
        }
        return $"no field called {target} on the screen";
    }

    /// <summary>Pulls a list down: the RefreshView (named, else the first on screen) starts refreshing.</summary>
    string Pull(string target)
    {
        var node = target.Length > 0 ? Find(target, Kinds("refresh")) : Look().FirstOrDefault(n => n.Kind == "refresh");
        if (node?.Element is not RefreshView refresh)
            return "nothing to pull on the screen";
        if (!refresh.IsEnabled)
            return "the refresh is disabled";
        // Setting IsRefreshing directly starts the refresh as a finished pull would; no pull
        // distance or animation is involved.
        refresh.IsRefreshing = true;
        return null;
    }

    string Answer(string text)
    {
        var prompt = _prompts.LastOrDefault();
        if (prompt == null)
            return "no dialog is open";
        var answer = prompt.Answers.FirstOrDefault(a => a == text) ?? prompt.Answers.FirstOrDefault(a => string.Equals(a, text, StringComparison.OrdinalIgnoreCase));
        if (answer == null)
            return "the answers are " + string.Join(", ", prompt.Answers);
        _prompts.Remove(prompt);
        prompt.Answer(answer);
        return null;
    }

    /// <summary>The camera on screen sees <paramref name="code"/> (as a QR code, else as the first format it reads).</summary>
    string Scan(string code)
    {
        if (Look().FirstOrDefault(n => n.Kind == "camera")?.Element is not CameraBarcodeReaderView camera)
            return "no camera on the screen";
        var formats = camera.Options?.Formats ?? new BarcodeReaderOptions().Formats;
        // On a device the camera decodes whatever format is printed. Here the text is reported as
        // a QR code when QR is enabled, otherwise as the first enabled format in the enum's order.
        var format = formats.HasFlag(BarcodeFormat.QrCode) ? BarcodeFormat.QrCode : Enum.GetValues<BarcodeFormat>().FirstOrDefault(f => formats.HasFlag(f));
        return camera.Detect(code, format) ? null : "the camera is not reading codes now";
    }

    string Photo(string file)
    {
        var path = Path.GetFullPath(file);
        if (!File.Exists(path))
            return $"no file {path}";
        if (_fileRequest is { } request)
        {
            _fileRequest = null;
            request.Result.TrySetResult(Picture(path));
            return null;
        }
        _stagedPhoto = path;
        return $"the next camera or gallery request gets {path}";
    }

    /// <summary>A stroke through the points (x,y in the view's units) on a drawing view or canvas.</summary>
    string Draw(string rest)
    {
        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
        var target = words.Count > 0 && !words[0].Contains(',') ? words[0] : null;
        var points = new List<PointF>();
        foreach (var word in words.Skip(target == null ? 0 : 1))
        {
            var xy = word.Split(',');
            if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, Invariant, out var x) || !float.TryParse(xy[1], NumberStyles.Float, Invariant, out var y))
                return $"{word} is not a point x,y";
            points.Add(new PointF(x, y));
        }
        if (points.Count == 0)
            return "draw [target] x1,y1 x2,y2 ...";

        var node = target != null ? Find(target, Kinds("drawing", "canvas")) : Look().FirstOrDefault(n => n.Kind is "drawing" or "canvas");
        switch (node?.Element)
        {
            case DrawingView drawing:
                // The stroke arrives finished in one call with DrawingLine's default colour and
                // width; on a device, points arrive while the finger moves.
                drawing.OnDrawingLineCompleted(new DrawingLine { Points = new(points) });
                return null;
            case SKCanvasView canvas:
                var density = (float)DeviceDisplay.MainDisplayInfo.Density;
                // Points are given in view units, and SKCanvasView touches carry pixels. With the
                // host display's density of 2.625, the point 100,40 becomes 262.5,105.
                for (var i = 0; i < points.Count; i++)
                    canvas.SendTouch(i == 0 ? SKTouchAction.Pressed : SKTouchAction.Moved, new SKPoint(points[i].X * density, points[i].Y * density));
                // The release repeats the last point, so a single point produces a press followed
                // by a release at the same spot.
                canvas.SendTouch(SKTouchAction.Released, new SKPoint(points[^1].X * density, points[^1].Y * density));
                return null;
        }
        return "no drawing pad on the screen";
    }

    /// <summary>
    /// Android's back key: closes an open dialog or picker; else asks the page on top when it confirms back
    /// itself (as MainActivity does), else MAUI's back handling, else closes a modal page, else the app goes.
    /// </summary>
    string Back()
    {
        if (_fileRequest is { } request)
        {
            _fileRequest = null;
            request.Result.TrySetResult(null);
            return null;
        }
        if (_prompts.LastOrDefault() is { } prompt)
        {
            _prompts.Remove(prompt);
            prompt.Answer(null);
            return null;
        }
        var top = TopPage();
        if (top != null && Leaf(top) is IBackConfirmable confirmable)
        {
            _ = confirmable.OnBackButton();
            return null;
        }
        if (((IWindow)_window).BackButtonClicked())
            return null;
        if (_window.Navigation.ModalStack.Count > 0)
        {
            _ = _window.Navigation.PopModalAsync();
            return null;
        }
        Quit();
        return "back on the first page: the app is closed";
    }

    string Wait(string rest)
    {
        if (double.TryParse(rest, NumberStyles.Float, Invariant, out var seconds))
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (DateTime.UtcNow < end)
                loop.RunOne(end - DateTime.UtcNow);
            return null;
        }
        return WaitIdle(TimeSpan.FromMinutes(5)) ? null : "still working";
    }

    /// <summary>The person leaves the app: the activity pauses and stops.</summary>
    void Quit()
    {
        IWindow window = _window;
        window?.Deactivated();
        window?.Stopped();
        _quit = true;
    }

    /// <summary>Calls into the app by reflection; what the app throws comes out as itself.</summary>
    static void AppCall(Action call)
    {
        try
        {
            call();
        }
        catch (TargetInvocationException ex) when (ex.InnerException != null)
        {
            ExceptionDispatchInfo.Throw(ex.InnerException);
        }
    }
}
