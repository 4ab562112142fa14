/*
 * Loads the work packages that belong to one LemId from the local database through the base
 * repository's connection.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.DataAccess;

public class WorkPackageRepository : Repository<WorkPackageModel>, IWorkPackageRepository
{
    private readonly ILoggerManager _loggerManager;

    public WorkPackageRepository(IFileHelper fileHelper, IDbManager dbManager, ILoggerManager loggerManager) : base(
        fileHelper, dbManager, loggerManager)
    {
        _loggerManager = loggerManager;
    }

    public async Task<List<WorkPackageModel>> GetWorkPackages(string lemId)
    {
        _loggerManager.Start();

        // A null or empty id throws ArgumentException before any query runs.
        if (string.IsNullOrEmpty(lemId))
            throw new ArgumentException("The time recording should not be empty or null.", nameof(lemId));

        // The match is exact and case-sensitive, so rows whose LemId is null or differs only in
        // case are not returned.
        var result = await Connection.Table<WorkPackageModel>().Where(wp => lemId.Equals(wp.LemId)).ToListAsync();

        _loggerManager.End();

        return result;
    }
}
