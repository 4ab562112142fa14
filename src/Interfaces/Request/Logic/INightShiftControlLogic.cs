namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the night shift switch of the request form.
/// </summary>
public interface INightShiftControlLogic : IAbstractSwitchLogic
{
}
