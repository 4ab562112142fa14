namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the cost code3 picker of the request form.
/// </summary>
public interface ICostCode3ControlLogic : IAbstractDataPickerLogic
{
}
