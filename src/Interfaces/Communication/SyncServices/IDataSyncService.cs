using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Cancelable sync run that returns a SyncOperationResult.
/// </summary>
public interface IDataSyncService : ICancelableProcessBaseSyncService
{
    Task<SyncOperationResult> SyncAsync();
}
