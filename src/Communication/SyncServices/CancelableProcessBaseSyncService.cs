/*
 * Base class for sync services that can be stopped part way. A derived class creates
 * _cancellationTokenSource when its work begins and passes it to whatever does the work, and
 * Cancel then signals that source. Logging and app settings are kept here for derived classes to
 * use.
 */
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Communication.SyncServices;

public class CancelableProcessBaseSyncService: ICancelableProcessBaseSyncService
{
    protected ILoggerManager _loggerManager;
    protected IAppSettingsHelper _appSettings;
    /// <summary>
    /// Null until a derived class assigns it, so calling Cancel before any work has started does
    /// nothing.
    /// </summary>
    protected CancellationTokenSource _cancellationTokenSource;

    public CancelableProcessBaseSyncService(IAppSettingsHelper appSettings, ILoggerManager loggerManager)
    {
        _appSettings = appSettings;
        _loggerManager = loggerManager;
    }

    public Action<object> WorkProgressChangedHandler { get; set; }

    /// <summary>
    /// Cancels this process.
    /// </summary>
    public virtual void Cancel()
    {
        // The IsCancellationRequested check means repeated Cancel calls signal the source only
        // once.
        if (_cancellationTokenSource != null && !_cancellationTokenSource.IsCancellationRequested)
        {
            _cancellationTokenSource.Cancel();
        }
    }
}
