namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the contact name entry of the request form.
/// </summary>
public interface IContactNameControlLogic : IAbstractEntryLogic
{
}
