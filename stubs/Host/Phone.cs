// Stand-in for the Android activity and the person holding the phone, written for this build: starts the
// app's window as MAUI's platform layer does, then reads commands, waits for the app to settle and
// prints the screen after each (Screen.cs prints, Finger.cs acts).
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Storage;

namespace ZalreTia.Host;

/// <summary>A dialog on the screen, waiting for one of its answers.</summary>
sealed record Prompt(string Kind, string Title, string Message, IReadOnlyList<string> Answers, Action<string> Answer);

sealed partial class Phone(UiLoop loop, TimeSpan timeout)
{
    readonly Queue<string> _commands = new();
    readonly List<Prompt> _prompts = new();
    (string What, TaskCompletionSource<FileResult> Result)? _fileRequest;
    string _stagedPhoto;
    Window _window;
    IMauiContext _context;
    bool _quit;

    /// <summary>What MauiApplication and MainActivity do: build the app, create its window, start it.</summary>
    public void Start()
    {
        var mauiApp = ZalreTia.MauiProgram.CreateMauiApp();
        _context = new MauiContext(new WindowServices(mauiApp.Services, this));
        var app = mauiApp.Services.GetRequiredService<IApplication>();
        HostPageHandler.Attach(app, _context, () => new HostElementHandler());

        _window = (Window)app.CreateWindow(new ActivationState(_context));
        HostPageHandler.Attach(_window, _context, () => new HostElementHandler());
        _window.DescendantAdded += (_, _) => AttachHandlers();
        AttachHandlers();

        IWindow window = _window;
        window.Created();
        window.Activated();
        window.Resumed();
    }

    /// <summary>Every page in the window gets a handler, as the platform gives each page it shows.</summary>
    void AttachHandlers()
    {
        if (_window == null)
            return;
        foreach (var page in Pages(_window.Page).Concat(_window.Navigation.ModalStack.SelectMany(Pages)))
            HostPageHandler.Attach(page, _context, () => new HostPageHandler());
    }

    static IEnumerable<Page> Pages(Page page)
    {
        if (page == null)
            yield break;
        yield return page;
        IEnumerable<Page> children = page switch
        {
            NavigationPage n => n.Navigation.NavigationStack,
            TabbedPage t => t.Children,
            FlyoutPage f => new[] { f.Flyout, f.Detail },
            _ => Array.Empty<Page>(),
        };
        foreach (var child in children.SelectMany(Pages))
            yield return child;
    }

    /// <summary>Reads standard input on its own thread; the commands run on the UI thread, one after another.</summary>
    public void Run()
    {
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var command = line;
                loop.Post(() => _commands.Enqueue(command));
            }
            loop.Post(() => _commands.Enqueue("quit"));
        }) { IsBackground = true }.Start();

        WaitIdle(timeout);
        Print();
        while (!_quit)
        {
            while (_commands.Count == 0)
                loop.RunOne(Timeout.InfiniteTimeSpan);
            var command = _commands.Dequeue().Trim();
            if (command.Length == 0 || command.StartsWith("#"))
                continue;
            Console.WriteLine("> " + command);
            string said = null;
            UiLoop.Invoke(() => said = Do(command));
            if (said != null)
                Console.WriteLine("  (" + said + ")");
            if (_quit)
                break;
            WaitIdle(timeout);
            Print();
        }
    }

    /// <summary>
    /// Runs the UI thread's work until the app is idle: nothing queued or due, no async work begun on the
    /// UI thread still running, no thread-pool work, no open request and no spinner turning (unless a dialog
    /// waits for the person), for a short while.
    /// </summary>
    bool WaitIdle(TimeSpan max)
    {
        var start = DateTime.UtcNow;
        var quietSince = start;
        while (true)
        {
            if (loop.RunOne(TimeSpan.FromMilliseconds(10)))
            {
                quietSince = DateTime.UtcNow;
                continue;
            }
            ThreadPool.GetMaxThreads(out var maxThreads, out _);
            ThreadPool.GetAvailableThreads(out var freeThreads, out _);
            var idle = loop.Pending == 0 && maxThreads == freeThreads && ThreadPool.PendingWorkItemCount == 0 && Network.Open == 0 && !Spinning();
            var now = DateTime.UtcNow;
            if (!idle && _prompts.Count == 0 && _fileRequest == null)
                quietSince = now;
            else if (now - quietSince > TimeSpan.FromMilliseconds(100))
                return true;
            if (now - start > max)
            {
                Console.WriteLine($"  (still working after {max.TotalSeconds} s; wait for more)");
                return false;
            }
        }
    }

    // The platform's dialogs (WindowServices hands these to MAUI).
    public Task<bool> ShowAlert(Page page, AlertArguments args)
    {
        var result = new TaskCompletionSource<bool>();
        var answers = new[] { args.Accept, args.Cancel }.Where(a => a != null).ToList();
        _prompts.Add(new Prompt("alert", args.Title, args.Message, answers, a => result.TrySetResult(a != null && a == args.Accept)));
        return result.Task;
    }

    public Task<string> ShowActionSheet(Page page, ActionSheetArguments args)
    {
        var result = new TaskCompletionSource<string>();
        var answers = new[] { args.Destruction }.Concat(args.Buttons ?? Enumerable.Empty<string>()).Append(args.Cancel).Where(a => a != null).ToList();
        _prompts.Add(new Prompt("action sheet", args.Title, null, answers, a => result.TrySetResult(a ?? args.Cancel)));
        return result.Task;
    }

    /// <summary>What the Launcher would open: told to the person.</summary>
    public void Opened(string what) => Console.WriteLine($"  (the phone opens {what})");

    /// <summary>The camera or gallery: the picture named with photo, now or when the person gives one.</summary>
    public Task<FileResult> AskForFile(string what)
    {
        var result = new TaskCompletionSource<FileResult>();
        loop.Post(() =>
        {
            if (_stagedPhoto != null)
            {
                result.TrySetResult(Picture(_stagedPhoto));
                _stagedPhoto = null;
            }
            else
            {
                _fileRequest = (what, result);
            }
        });
        return result.Task;
    }

    /// <summary>The picture as the phone hands it over: a copy in a new folder of the app's cache folder.</summary>
    static FileResult Picture(string file)
    {
        var folder = Directory.CreateDirectory(Path.Combine(FileSystem.CacheDirectory, Guid.NewGuid().ToString("N"))).FullName;
        var copy = Path.Combine(folder, Path.GetFileName(file));
        File.Copy(file, copy);
        return new FileResult(copy);
    }
}
