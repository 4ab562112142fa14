using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic contract whose Update returns the MultilineEditorDto that the multiline editor's
/// RefreshView takes.
/// </summary>
public interface IAbstractMultilineEditorLogic
{
    MultilineEditorDto Update();
}
