/*
 * Runs an action at once, then ignores further Invoke calls until the timer interval elapses;
 * ignored calls are dropped, not deferred. The timer's Elapsed handler, on a pool thread, reopens
 * the gate and stops the timer.
 */
using ZalreTia.Interfaces.Helpers;
using System.Timers;
using Timer = System.Timers.Timer;

namespace ZalreTia.Services.Helpers;

public class DebounceHelper : IDebounceHelper
{
    private readonly Timer _timer;
    private bool _elapsed = true;

    public DebounceHelper()
    {
        _timer = new Timer();
        _timer.Elapsed += OnElapsed;
    }

    public void Invoke(Action action, int milliseconds = 1000)
    {
        if (_elapsed)
        {
            _elapsed = false;
            _timer.Interval = milliseconds;
            _timer.Start();
            action.Invoke();
        }
    }

    private void OnElapsed(object sender, ElapsedEventArgs e)
    {
        _elapsed = true;
        _timer.Stop();
    }
}
