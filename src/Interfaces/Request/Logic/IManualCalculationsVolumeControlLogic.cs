namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the manual calculations volume switch of the request form.
/// </summary>
public interface IManualCalculationsVolumeControlLogic : IAbstractSwitchLogic
{
}
