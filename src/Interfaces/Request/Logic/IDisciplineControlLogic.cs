namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the discipline picker of the request form.
/// </summary>
public interface IDisciplineControlLogic : IAbstractDataPickerLogic
{
}
