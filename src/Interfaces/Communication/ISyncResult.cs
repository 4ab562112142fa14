using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.Interfaces.Communication;

/// <summary>
/// A sync outcome: its OperationResult and whether the run was cancelled.
/// </summary>
public interface ISyncResult
{
    OperationResult Result { get; }

    bool WasCancelled { get; }
}
