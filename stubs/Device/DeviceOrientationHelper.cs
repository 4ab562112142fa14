// Stand-in for the Android helper ZalreTia.Platforms.Android.Helpers.DeviceOrientationHelper, written for this build.
using Microsoft.Maui.Devices;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.Platforms.Android.Helpers
{
    /// <summary>
    /// The orientation of the main display, as MAUI reports it.
    /// </summary>
    public class DeviceOrientationHelper : IDeviceOrientationHelper
    {
        public DeviceOrientations GetOrientation()
        {
            switch (DeviceDisplay.Current.MainDisplayInfo.Orientation)
            {
                case DisplayOrientation.Landscape:
                    return DeviceOrientations.Landscape;
                case DisplayOrientation.Portrait:
                    return DeviceOrientations.Portrait;
                default:
                    return DeviceOrientations.Undefined;
            }
        }
    }
}
