/*
 * Tracks whether a synchronization is running, using a flag that callers set through the start and
 * finish methods.
 */
using ZalreTia.Interfaces.Communication.SyncServices;

namespace ZalreTia.Communication.SyncServices;

public class SyncStateService : ISyncStateService
{
    public bool IsSynchronizing { get; private set; }

    public void SynchronizationStarted()
    {
        IsSynchronizing = true;
    }

    public void SynchronizationFinished()
    {
        IsSynchronizing = false;
    }
}
