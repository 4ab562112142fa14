namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Cancelable download of the default translation for a given culture string.
/// </summary>
public interface IDefaultTranslationSyncService : ICancelableProcessBaseSyncService
{
    Task DownloadDefaultTranslationAsync(string culture);
}
