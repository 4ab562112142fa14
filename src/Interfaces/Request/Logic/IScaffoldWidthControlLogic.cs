namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the scaffold width numeric field of the request form.
/// </summary>
public interface IScaffoldWidthControlLogic : IAbstractNumericLogic
{
}
