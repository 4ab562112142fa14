/*
 * Holds a settable async SQLite connection, and Run passes a synchronous SQLiteConnection to a
 * caller's operation.
 */
using SQLite;

namespace ZalreTia.Interfaces.Data;

public interface ISQLiteDbTransation
{
    SQLiteAsyncConnection Connection { get; set; }
    Task Run(Action<SQLiteConnection> operation);
}
