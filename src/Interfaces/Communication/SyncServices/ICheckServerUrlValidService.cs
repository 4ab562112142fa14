namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Checks a server URL's format, and asynchronously whether the URL is valid.
/// </summary>
public interface ICheckServerUrlValidService
{
    Task<bool> ValidateServerUrlAsync(string serverUrl);
    bool IsUrlFormatCorrect(string url);
}
