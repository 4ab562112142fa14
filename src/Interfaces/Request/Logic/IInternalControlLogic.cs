namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the internal switch of the request form.
/// </summary>
public interface IInternalControlLogic : IAbstractSwitchLogic
{
}
