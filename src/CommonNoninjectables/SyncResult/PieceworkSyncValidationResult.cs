using ZalreTia.CommonNoninjectables.Interfaces;

namespace ZalreTia.CommonNoninjectables.SyncResult
{
    /// <summary>
    /// Reports a checked piecework package and its validity.
    /// </summary>
    public class PieceworkSyncValidationResult : ISyncValidationResult
    {
        public string PieceworkWorkPackageId { get; set; }
        public bool IsValid { get; set; }
    }
}
