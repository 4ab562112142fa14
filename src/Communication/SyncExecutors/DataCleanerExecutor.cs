/*
 * Deletes the local copies of records that came back in a sync download. RemoveDuplicatedData
 * opens the local database and hands each of six downloaded lists to RemoveLocalCopies, with a
 * selector for the local id; that helper deletes the local row whose primary key that id names.
 * Logging brackets the whole run.
 */
using SQLite;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models.Base;
using ZalreTia.Communication.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Communication.SyncExecutors;

/// <summary>
/// A record that was uploaded but whose local copy was not removed comes back from the server
/// under its server id, with MobileId holding the local id. The local copy is then a duplicate.
/// </summary>
public class DataCleanerExecutor : IDataCleanerExecutor
{
    private readonly ILoggerManager _loggerManager;
    private readonly IFileHelper _fileHelper;

    public DataCleanerExecutor(ILoggerManager loggerManager, IFileHelper fileHelper)
    {
        _loggerManager = loggerManager;
        _fileHelper = fileHelper;
    }

    public async Task RemoveDuplicatedData(SyncDto syncData)
    {
        _loggerManager.Start();
        // Dates are stored as ticks, so this setting has to match the way the local database
        // stores them.
        var connection = new SQLiteAsyncConnection(_fileHelper.ResolvePath(_fileHelper.GetLocalDbPath()), storeDateTimeAsTicks: true);

        await RemoveLocalCopies(connection, syncData.Lems, x => x.MobileId);
        await RemoveLocalCopies(connection, syncData.WorkPackages, x => x.MobileId);
        await RemoveLocalCopies(connection, syncData.MovementList, x => x.MobileId);
        await RemoveLocalCopies(connection, syncData.PieceworkWorkPackageList, x => x.MobileId);
        await RemoveLocalCopies(connection, syncData.InspectionTaskList, x => x.MobileId);
        await RemoveLocalCopies(connection, syncData.RequestList, x => x.MobileId);

        _loggerManager.End();
    }

    private static async Task RemoveLocalCopies<T>(SQLiteAsyncConnection connection, IEnumerable<T> downloaded, Func<T, string> mobileId) where T : BaseModel, new()
    {
        // A list missing from the download leaves its table as it is.
        if (downloaded == null)
        {
            return;
        }

        foreach (T model in downloaded)
        {
            string localId = mobileId(model);
            // Example: a record downloaded with Id "S-42" and MobileId "L-7" deletes row "L-7". An
            // empty MobileId, or one equal to Id, deletes nothing.
            if (!string.IsNullOrEmpty(localId) && localId != model.Id)
            {
                await connection.DeleteAsync<T>(localId);
            }
        }
    }
}
