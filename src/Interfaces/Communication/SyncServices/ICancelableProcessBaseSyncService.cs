namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Base for sync services: Cancel plus a settable progress callback that takes an object.
/// </summary>
public interface ICancelableProcessBaseSyncService
{
    void Cancel();

    Action<object> WorkProgressChangedHandler { get; set; }
}
