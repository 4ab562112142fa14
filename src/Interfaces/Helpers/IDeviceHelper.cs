/*
 * Declares settable device details (manufacturer, model, platform, version string) and device
 * actions: opening a browser or the app settings, closing the app and keeping the screen on.
 */
using ZalreTia.CommonNoninjectables.Enums;
using Platform = ZalreTia.CommonNoninjectables.Enums.Platform;

namespace ZalreTia.Interfaces.Helpers;

public interface IDeviceHelper
{
    string Manufacturer { get; set; }
    string Model { get; set; }
    Platform Platform { get; set; }

    string VersionString { get; set; }

    void OpenBrowser(Uri uri);

    bool IsSimulator { get; }

    void CloseApplication();

    Task OpenAppSettings();

    void KeepScreenOn(bool value);

    int GetAndroidVersion();

}
