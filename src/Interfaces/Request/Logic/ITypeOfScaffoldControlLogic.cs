namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the type of scaffold picker of the request form.
/// </summary>
public interface ITypeOfScaffoldControlLogic : IAbstractDataPickerLogic
{
}
