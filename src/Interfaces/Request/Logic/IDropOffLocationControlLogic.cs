namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the drop off location multiline editor of the request form.
/// </summary>
public interface IDropOffLocationControlLogic : IAbstractMultilineEditorLogic
{
}
