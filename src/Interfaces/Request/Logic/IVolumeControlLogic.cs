namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the volume numeric field of the request form.
/// </summary>
public interface IVolumeControlLogic : IAbstractNumericLogic
{
}
