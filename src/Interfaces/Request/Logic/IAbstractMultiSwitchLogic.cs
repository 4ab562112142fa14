using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic contract whose Update returns the MultiSwitchDto that IRequestMultiSwitch.RefreshView
/// takes.
/// </summary>
public interface IAbstractMultiSwitchLogic
{
    MultiSwitchDto Update();
}
