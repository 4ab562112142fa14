/*
 * Multiline text control with get and set of a string value. RefreshView takes a
 * MultilineEditorDto, the type IAbstractMultilineEditorLogic.Update returns.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Interfaces.Request.Controls;

public interface IRequestMultilineEditor : IRequestControl
{
    string GetValue();
    void SetValue(string value);

    void RefreshView(MultilineEditorDto multilineEditorDto);
    void Update(IAbstractMultilineEditorLogic logic);
}
