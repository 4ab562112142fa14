namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Privacy policy operations: check acceptance, accept and view, each returning a bool.
/// </summary>
public interface IPrivacyPolicyService : ICancelableProcessBaseSyncService
{
    Task<bool> IsAccepted();

    Task<bool> Accept();

    Task<bool> View();
}
