namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the hoarding switch of the request form.
/// </summary>
public interface IHoardingControlLogic : IAbstractSwitchLogic
{
}
