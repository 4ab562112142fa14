namespace ZalreTia.CommonNoninjectables.Interfaces;

/// <summary>
/// Marks the per-entity results that a sync step lists in OperationStepInfo.ValidationResultList.
/// </summary>
public interface ISyncValidationResult
{
}
