using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic contract whose parameterless Update returns a DatePickerDto.
/// </summary>
public interface IAbstractDatePickerLogic
{
    DatePickerDto Update();
}
