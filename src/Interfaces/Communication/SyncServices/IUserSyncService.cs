using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Cancelable user sync: lists the user's jobsites, downloads the user, clears a backend message
/// and authenticates a help user.
/// </summary>
public interface IUserSyncService : ICancelableProcessBaseSyncService
{
    Task<List<JobsitesInfo>> GetAvailableJobsiltesForUser();
    
    Task DownloadUserAsync();

    Task ClearMessageFromBackend();

    Task<string> AuthenticateHelpUser();
}
