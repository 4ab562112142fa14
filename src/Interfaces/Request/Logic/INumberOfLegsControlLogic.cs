namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the number of legs numeric field of the request form.
/// </summary>
public interface INumberOfLegsControlLogic : IAbstractNumericLogic
{
}
