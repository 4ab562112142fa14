/*
 * Declares handling of the saved JobsitesInfo list and the current jobsite id, plus storing and
 * restoring settings for a given jobsite id.
 */
using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Interfaces.Helpers
{
    public interface IJobsitesInfoHelper
    {
        void StoreCurrentJobsitesSettings(string jobsiteId);
        void RestoreStoreJobsitesSettings(string jobsiteId);
        List<JobsitesInfo> GetJobsitesInfos();
        void SaveJobsitesInfos(List<JobsitesInfo> jobsitesInfos);
        bool JobsitesInfoExists();
        /// <summary>
        /// Returns int? where GetCurrentJobsiteId returns a string, so a caller of this method must
        /// handle null.
        /// </summary>
        int? ParseCurrentJobsiteId();
        string GetCurrentJobsiteId();
        void SaveCurrentJobsiteId(string jobsiteId);
        void ClearCurrentJobsiteId();
    }
}
