/*
 * Sync validation result that carries only a label for a scaffold work log.
 */
using ZalreTia.CommonNoninjectables.Interfaces;

namespace ZalreTia.CommonNoninjectables.SyncResult
{
    public class ScaffoldWorkLogSyncValidationResult : ISyncValidationResult
    {
        public string Label { get; set; }
    }
}
