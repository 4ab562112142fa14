/*
 * Jobsite switch contract: re-setup for a new id, settings transfer and file reference cleanup.
 */
namespace ZalreTia.Interfaces.Services;

public interface IJobsiteChangeService
{
    Task ReSetUpAsync(string newJobsiteId);
    void SetUpSettings(string prevJobsiteId, string newJobsiteId);
    void CleanUpAllFileReferencesForUnregistredJobsites(string jobsiteId);
}
