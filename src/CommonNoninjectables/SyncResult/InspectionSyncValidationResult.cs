/*
 * Carries the outcome of checking one inspection task for sync: the server and mobile task ids, a
 * label, signature and download flags, and validity.
 */
using ZalreTia.CommonNoninjectables.Interfaces;

namespace ZalreTia.CommonNoninjectables.SyncResult
{
    public class InspectionSyncValidationResult : ISyncValidationResult
    {
        public string InspectionTaskId { get; set; }

        public string MobileInspectionTaskId { get; set; }
        public string Label { get; set; }
        public bool ShouldBeDownloaded { get; set; }
        public bool IsAnySignatureExist { get; set; }
        public bool IsValid { get; set; }
    }
}
