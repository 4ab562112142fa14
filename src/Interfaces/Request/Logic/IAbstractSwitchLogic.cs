using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic contract whose parameterless Update returns a SwitchDto.
/// </summary>
public interface IAbstractSwitchLogic
{
    SwitchDto Update();
}
