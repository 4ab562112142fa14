using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Communication.Interfaces;

/// <summary>
/// Updates after a download and inserts the default language, both from a SyncDto.
/// </summary>
public interface IDataSyncExecutor
{
    Task UpdateAfterDownload(SyncDto syncData);

    Task InsertDefaultLanguage(SyncDto syncData);
}
