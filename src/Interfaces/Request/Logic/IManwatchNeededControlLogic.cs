namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the manwatch needed switch of the request form.
/// </summary>
public interface IManwatchNeededControlLogic : IAbstractSwitchLogic
{
}
