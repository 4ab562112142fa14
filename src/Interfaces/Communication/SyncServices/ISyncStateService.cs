namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Sync state flag, set through SynchronizationStarted and SynchronizationFinished calls.
/// </summary>
public interface ISyncStateService
{
    bool IsSynchronizing { get; }
    
    void SynchronizationStarted();
    
    void SynchronizationFinished();
}
