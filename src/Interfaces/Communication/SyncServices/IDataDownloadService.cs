using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Cancelable download that returns a DateTime, plus applying a SyncDto to the database.
/// </summary>
public interface IDataDownloadService : ICancelableProcessBaseSyncService
{
    Task<DateTime> DownloadAsync();
    Task UpdateDBWithDownloadedData(SyncDto syncData);
}
