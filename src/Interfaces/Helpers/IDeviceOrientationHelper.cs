/*
 * Declares one synchronous query that returns a DeviceOrientations value.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Interfaces.Helpers;

public interface IDeviceOrientationHelper
{
    DeviceOrientations GetOrientation();
}
