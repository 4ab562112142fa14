using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic contract whose Update returns the DropDownDto that IRequestDropDown.RefreshView takes.
/// </summary>
public interface IAbstractDropDownLogic
{
    DropDownDto Update();
}
