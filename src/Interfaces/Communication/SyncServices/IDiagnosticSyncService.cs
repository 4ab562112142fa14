namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Cancelable sending of the logs and of the database.
/// </summary>
public interface IDiagnosticSyncService : ICancelableProcessBaseSyncService
{
    Task SendLogs();

    Task SendDb();
}
