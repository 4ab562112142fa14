using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic contract whose parameterless Update returns a DataPickerDto.
/// </summary>
public interface IAbstractDataPickerLogic
{
    DataPickerDto Update();
}
