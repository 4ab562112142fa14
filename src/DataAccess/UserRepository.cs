/*
 * Reads the user record by taking the first row of the UserModel table through the base
 * repository's connection, in async and blocking forms.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using SQLite;

namespace ZalreTia.DataAccess;

public class UserRepository : Repository<UserModel>, IUserRepository
{
    public UserRepository(IFileHelper fileHelper, IDbManager dbManager, ILoggerManager loggerManager) : base(
        fileHelper, dbManager, loggerManager)
    {
    }

    public async Task<UserModel> GetAsync()
    {
        LoggerManager.Start();

        // Returns null when the table has no rows. With several rows, whichever one SQLite returns
        // first is used.
        var answer = await Connection.Table<UserModel>().FirstOrDefaultAsync();

        LoggerManager.End();

        return answer;
    }

    public UserModel Get()
    {
        LoggerManager.Start();

        var answer = Connection.GetConnection().Table<UserModel>().FirstOrDefault();

        LoggerManager.End();

        return answer;
    }
}
