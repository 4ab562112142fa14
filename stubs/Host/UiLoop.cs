// Stand-in for Android's main (UI) thread and its looper, written for this build: MAUI's dispatcher,
// MainThread and the UI thread's SynchronizationContext all post to this one loop.
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using Microsoft.Maui.Dispatching;

namespace ZalreTia.Host;

/// <summary>The UI thread's queue: work posted from any thread runs, one item at a time, on the thread that made the loop.</summary>
sealed class UiLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly BlockingCollection<Action> _queue = new();
    readonly Thread _thread = Thread.CurrentThread;
    int _operations;
    int _delayed;

    /// <summary>Async void methods begun on the UI thread and not finished, and delayed work not yet due.</summary>
    public int Pending => Volatile.Read(ref _operations) + Volatile.Read(ref _delayed);

    public bool IsUiThread => Thread.CurrentThread == _thread;

    public void Post(Action action) => _queue.Add(action);

    /// <summary>Runs one work item if one comes within <paramref name="wait"/>; false if none came.</summary>
    public bool RunOne(TimeSpan wait)
    {
        if (!_queue.TryTake(out var action, wait))
            return false;
        Invoke(action);
        return true;
    }

    /// <summary>Runs <paramref name="action"/> here; an exception that reaches Android's looper ends the app.</summary>
    public static void Invoke(Action action)
    {
        try
        {
            action();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"*** the app crashed: {ex.GetType().FullName}: {ex.Message}");
            if (Environment.GetEnvironmentVariable("ZALRETIA_HOST_TRACE") == "1") Console.WriteLine(ex);
            Console.Out.Flush();
            ExceptionDispatchInfo.Throw(ex);
        }
    }

    // SynchronizationContext of the UI thread (await continues here; async void is counted).
    public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

    public override void Send(SendOrPostCallback d, object state)
    {
        if (IsUiThread)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        Post(() => { try { d(state); } finally { done.Set(); } });
        done.Wait();
    }

    public override SynchronizationContext CreateCopy() => this;
    public override void OperationStarted() => Interlocked.Increment(ref _operations);
    public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

    // IDispatcher / IDispatcherProvider: one dispatcher, the UI thread's, for every thread.
    public IDispatcher GetForCurrentThread() => this;
    public bool IsDispatchRequired => !IsUiThread;

    public bool Dispatch(Action action)
    {
        Post(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref _delayed);
        Timer timer = null;
        timer = new Timer(_ =>
        {
            timer.Dispose();
            Post(() =>
            {
                Interlocked.Decrement(ref _delayed);
                action();
            });
        });
        timer.Change(delay, Timeout.InfiniteTimeSpan);
        return true;
    }

    public IDispatcherTimer CreateTimer() => new LoopTimer(this);

    /// <summary>A timer whose Tick runs on the UI thread.</summary>
    sealed class LoopTimer(UiLoop loop) : IDispatcherTimer
    {
        Timer _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            _timer = new Timer(_ => loop.Post(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        void OnTick()
        {
            if (_timer == null)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
