namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the equipment number entry of the request form.
/// </summary>
public interface IEquipmentNumberControlLogic : IAbstractEntryLogic
{
}
