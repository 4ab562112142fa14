namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the engineering switch of the request form.
/// </summary>
public interface IEngineeringControlLogic : IAbstractSwitchLogic
{
}
