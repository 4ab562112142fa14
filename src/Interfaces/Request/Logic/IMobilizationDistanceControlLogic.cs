namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the mobilization distance numeric field of the request form.
/// </summary>
public interface IMobilizationDistanceControlLogic : IAbstractNumericLogic
{
}
