namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the design needed switch of the request form.
/// </summary>
public interface IDesignNeededControlLogic : IAbstractSwitchLogic
{
}
