namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the project picker of the request form.
/// </summary>
public interface IProjectControlLogic : IAbstractDataPickerLogic
{
}
