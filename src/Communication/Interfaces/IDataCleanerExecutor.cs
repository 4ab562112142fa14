using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Communication.Interfaces;

/// <summary>
/// Removes duplicated data from a SyncDto asynchronously.
/// </summary>
public interface IDataCleanerExecutor
{
    Task RemoveDuplicatedData(SyncDto syncData);
}
