namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the contact information multiline editor of the request form.
/// </summary>
public interface IContactInformationControlLogic : IAbstractMultilineEditorLogic
{
}
