/*
 * Bundles the reply to a Lem upload: an overall validity flag and the Lem id. Work packages,
 * movements and piecework packages each have a string-to-string id dictionary beside that kind's
 * list of validation results.
 */
namespace ZalreTia.CommonNoninjectables.SyncResult
{
    public class UploadLemResultDto
    {
        public bool IsValid { get; set; }
        public string LemId { get; set; }
        public Dictionary<string, string> WorkPackageIdsDictionary { get; set; }

        public List<WorkPackageSyncValidationResult> WorkPackagesValidationResults { get; set; }
        
        public Dictionary<string, string> MovementIdsDictionary { get; set; }

        public List<MovementSyncValidationResult> MovementValidationResult { get; set; }

        public Dictionary<string, string> PieceworkWorkPackageIdsDictionary { get; set; }

        public List<PieceworkSyncValidationResult> PieceworkValidationResultList { get; set; }
    }
}
