namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Logic behind the safety equipment switch group of the request form.
/// </summary>
public interface ISafetyEquipmentControlLogic : IAbstractMultiSwitchLogic
{
}
