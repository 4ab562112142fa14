namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the requestor picker of the request form.
/// </summary>
public interface IRequestorControlLogic : IAbstractDataPickerLogic
{
}
