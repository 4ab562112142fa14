namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the EWP entry of the request form.
/// </summary>
public interface IEWPControlLogic : IAbstractEntryLogic
{
}
