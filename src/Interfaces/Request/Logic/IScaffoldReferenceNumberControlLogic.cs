namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the scaffold reference number entry of the request form.
/// </summary>
public interface IScaffoldReferenceNumberControlLogic : IAbstractEntryLogic
{
}
