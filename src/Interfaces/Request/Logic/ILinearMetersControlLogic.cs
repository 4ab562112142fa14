namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the linear meters numeric field of the request form.
/// </summary>
public interface ILinearMetersControlLogic : IAbstractNumericLogic
{
}
