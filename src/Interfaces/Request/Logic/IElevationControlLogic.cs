namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the elevation numeric field of the request form.
/// </summary>
public interface IElevationControlLogic : IAbstractNumericLogic
{
}
