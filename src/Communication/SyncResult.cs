/*
 * Holds the outcome of a sync: the operation result, its exception and whether the run was
 * cancelled.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.Interfaces.Communication;

namespace ZalreTia.Communication;

public class SyncResult : ISyncResult
{
    public OperationResult Result { get; set; }
    /// <summary>
    /// Null whenever Result itself is null.
    /// </summary>
    public Exception Error => Result?.Exception;
    public bool WasCancelled { get; set; }
}
