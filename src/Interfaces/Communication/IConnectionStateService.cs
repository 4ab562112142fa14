/*
 * Reports whether the device's network devices are disabled.
 */
namespace ZalreTia.Interfaces.Communication;

public interface IConnectionStateService
{
    bool NetworkDevicesDisabled();
}
