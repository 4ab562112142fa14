namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the additional conditions switch group of the request form.
/// </summary>
public interface IAdditionalConditionsControlLogic : IAbstractMultiSwitchLogic
{
}
