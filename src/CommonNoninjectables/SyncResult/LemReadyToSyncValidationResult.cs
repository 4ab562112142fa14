/*
 * Aggregates per-work-package readiness results for one Lem id. Callers add entries to the list
 * created in the constructor, and the two properties fold them into overall answers.
 */
namespace ZalreTia.CommonNoninjectables.SyncResult
{
    public class LemReadyToSyncValidationResult
    {
        public LemReadyToSyncValidationResult(string lemId)
        {
            LemId = lemId;
            WorkPackageReadyToSyncValidationResults = new List<WorkPackageReadyToSyncValidationResult>();
        }

        public string LemId { get; }

        public bool IsReadyToSync
        {
            get
            {
                // An empty list yields false, not the true that All would give on no items, so a
                // Lem with no work packages is never ready.
                if (WorkPackageReadyToSyncValidationResults.Count > 0)
                {
                    return WorkPackageReadyToSyncValidationResults.All(x => x.IsReadyToSync);
                }

                return false;
            }
        }

        public bool AreHoursFilled
        {
            get
            {
                // Uses the same empty-list rule as IsReadyToSync.
                if (WorkPackageReadyToSyncValidationResults.Count > 0)
                {
                    return WorkPackageReadyToSyncValidationResults.All(x => x.HoursAreFilled);
                }

                return false;
            }
        }

        public List<WorkPackageReadyToSyncValidationResult> WorkPackageReadyToSyncValidationResults { get; }
    }
}
