namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the comment approver multiline editor of the request form.
/// </summary>
public interface ICommentApproverControlLogic : IAbstractMultilineEditorLogic
{
}
