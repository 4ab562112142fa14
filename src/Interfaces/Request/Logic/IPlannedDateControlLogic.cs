namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the planned date planned and forecast dismantle date pickers of the request form.
/// </summary>
public interface IPlannedDateControlLogic : IAbstractPlannedDateDatePickerLogic
{
}
