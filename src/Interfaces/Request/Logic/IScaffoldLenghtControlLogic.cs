namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the scaffold lenght numeric field of the request form.
/// </summary>
public interface IScaffoldLenghtControlLogic : IAbstractNumericLogic
{
}
