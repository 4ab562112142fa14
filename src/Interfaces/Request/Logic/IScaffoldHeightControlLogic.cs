namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the scaffold height numeric field of the request form.
/// </summary>
public interface IScaffoldHeightControlLogic : IAbstractNumericLogic
{
}
