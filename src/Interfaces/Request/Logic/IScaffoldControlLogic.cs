namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the scaffold drop-down of the request form.
/// </summary>
public interface IScaffoldControlLogic : IAbstractDropDownLogic
{
}
