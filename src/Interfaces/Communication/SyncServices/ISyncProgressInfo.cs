using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Progress snapshot: the current sync step and the item number out of a total.
/// </summary>
public interface ISyncProgressInfo
{
    SyncStep SyncStep { get; }
    int ItemsTotal { get; }
    int ItemNumber { get; }
}
