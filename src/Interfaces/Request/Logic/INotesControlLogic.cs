namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the notes multiline editor of the request form.
/// </summary>
public interface INotesControlLogic : IAbstractMultilineEditorLogic
{
}
