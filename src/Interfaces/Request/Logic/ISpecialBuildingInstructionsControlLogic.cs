namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the special building instructions multiline editor of the request form.
/// </summary>
public interface ISpecialBuildingInstructionsControlLogic : IAbstractMultilineEditorLogic
{
}
