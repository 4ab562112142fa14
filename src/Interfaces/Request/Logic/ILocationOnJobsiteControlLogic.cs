namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the location on jobsite multiline editor of the request form.
/// </summary>
public interface ILocationOnJobsiteControlLogic : IAbstractMultilineEditorLogic
{
}
