namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the contact phone number entry of the request form.
/// </summary>
public interface IContactPhoneNumberControlLogic : IAbstractEntryLogic
{
}
