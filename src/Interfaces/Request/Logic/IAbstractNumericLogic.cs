using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic contract whose Update returns the NumericDto that IRequestNumeric.RefreshView takes.
/// </summary>
public interface IAbstractNumericLogic
{
    NumericDto Update();
}
