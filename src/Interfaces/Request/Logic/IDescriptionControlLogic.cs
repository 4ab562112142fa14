namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the description multiline editor of the request form.
/// </summary>
public interface IDescriptionControlLogic : IAbstractMultilineEditorLogic
{
}
