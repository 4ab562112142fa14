using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic contract whose parameterless Update returns a PlannedDateDatePickerDto.
/// </summary>
public interface IAbstractPlannedDateDatePickerLogic
{
    PlannedDateDatePickerDto Update();
}
