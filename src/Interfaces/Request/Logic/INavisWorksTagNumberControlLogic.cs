namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the navis works tag number entry of the request form.
/// </summary>
public interface INavisWorksTagNumberControlLogic : IAbstractEntryLogic
{
}
