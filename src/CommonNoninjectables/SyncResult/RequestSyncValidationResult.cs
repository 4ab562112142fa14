/*
 * Holds the outcome of checking one request for sync: server and mobile ids, a label, whether any
 * signature exists, and validity.
 */
using ZalreTia.CommonNoninjectables.Interfaces;

namespace ZalreTia.CommonNoninjectables.SyncResult
{
    public class RequestSyncValidationResult : ISyncValidationResult
    {
        public string RequestId { get; set; }

        public string MobileRequestId { get; set; }
        public string Label { get; set; }
        public bool IsAnySignatureExist { get; set; }
        public bool IsValid { get; set; }
    }
}
