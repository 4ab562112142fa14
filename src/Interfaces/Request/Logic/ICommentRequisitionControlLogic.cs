namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the comment requisition multiline editor of the request form.
/// </summary>
public interface ICommentRequisitionControlLogic : IAbstractMultilineEditorLogic
{
}
