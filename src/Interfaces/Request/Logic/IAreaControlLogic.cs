namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the area picker of the request form.
/// </summary>
public interface IAreaControlLogic : IAbstractDataPickerLogic
{
}
