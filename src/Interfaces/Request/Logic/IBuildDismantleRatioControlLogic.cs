namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the build dismantle ratio picker of the request form.
/// </summary>
public interface IBuildDismantleRatioControlLogic : IAbstractDataPickerLogic
{
}
