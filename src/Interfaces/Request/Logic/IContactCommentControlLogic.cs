namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the contact comment multiline editor of the request form.
/// </summary>
public interface IContactCommentControlLogic : IAbstractMultilineEditorLogic
{
}
