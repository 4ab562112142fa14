using ZalreTia.CommonNoninjectables.Interfaces;

namespace ZalreTia.CommonNoninjectables.SyncResult
{
    /// <summary>
    /// Get-only with no constructor, so every instance keeps null and false.
    /// </summary>
    public class PieceworkSyncValidationResult : ISyncValidationResult
    {
        public string PieceworkWorkPackageId { get; }
        public bool IsValid { get; }
    }
}
