namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the FIWP entry of the request form.
/// </summary>
public interface IFIWPControlLogic : IAbstractEntryLogic
{
}
