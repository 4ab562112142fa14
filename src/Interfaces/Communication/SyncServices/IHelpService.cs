namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Shows help through one asynchronous View call.
/// </summary>
public interface IHelpService
{
    Task View();
}
