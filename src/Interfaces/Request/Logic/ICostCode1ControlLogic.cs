namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the cost code1 picker of the request form.
/// </summary>
public interface ICostCode1ControlLogic : IAbstractDataPickerLogic
{
}
