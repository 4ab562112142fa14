namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the requested date date picker of the request form.
/// </summary>
public interface IRequestedDateControlLogic : IAbstractDatePickerLogic
{
}
