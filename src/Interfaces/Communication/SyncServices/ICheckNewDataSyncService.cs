using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Cancelable check for new data, with the result wrapped in CommunicationDto&lt;bool&gt;.
/// </summary>
public interface ICheckNewDataSyncService : ICancelableProcessBaseSyncService
{
    Task<CommunicationDto<bool>> CheckNewDataAsync();
}
