namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the cost code2 picker of the request form.
/// </summary>
public interface ICostCode2ControlLogic : IAbstractDataPickerLogic
{
}
