/*
 * Runs a caller-supplied action inside one SQLite transaction on the local database file. Each
 * call opens a fresh async connection and keeps it in Connection.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using SQLite;

namespace ZalreTia.DataAccess;

public class SQLiteDbTransation : ISQLiteDbTransation
{
    private readonly ILoggerManager _loggerManager;
    private readonly IFileHelper _fileHelper;

    public SQLiteAsyncConnection Connection { get; set; }

    public SQLiteDbTransation(IFileHelper fileHelper, ILoggerManager loggerManager)
    {
        _loggerManager = loggerManager;
        _fileHelper = fileHelper;
    }

    public async Task Run(Action<SQLiteConnection> operation)
    {
        _loggerManager.Start();

        Connection = new SQLiteAsyncConnection(_fileHelper.ResolvePath(_fileHelper.GetLocalDbPath()));
        // sqlite-net hands the action the underlying synchronous connection and rolls the
        // transaction back if the action throws.
        await Connection.RunInTransactionAsync(operation);

        _loggerManager.End();
    }
}
