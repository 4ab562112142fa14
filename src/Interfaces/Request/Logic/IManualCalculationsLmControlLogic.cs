namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the manual calculations lm switch of the request form.
/// </summary>
public interface IManualCalculationsLmControlLogic : IAbstractSwitchLogic
{
}
