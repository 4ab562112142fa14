namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the fixed erection switch of the request form.
/// </summary>
public interface IFixedErectionControlLogic : IAbstractSwitchLogic
{
}
