// Stand-in for the Android helper ZalreTia.Platforms.Android.Helpers.DeviceHelper, written for this build.
using Microsoft.Maui.ApplicationModel;
using ZalreTia.Interfaces.Helpers;
using Platform = ZalreTia.CommonNoninjectables.Enums.Platform;

namespace ZalreTia.Platforms.Android.Helpers
{
    /// <summary>
    /// Device facts (set by App from DeviceInfo) and the platform actions, done through MAUI.
    /// </summary>
    public class DeviceHelper : IDeviceHelper
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public Platform Platform { get; set; } = Platform.Android;
        public string VersionString { get; set; }

        /// <summary>
        /// This machine is not an emulator.
        /// </summary>
        public bool IsSimulator => false;

        public void OpenBrowser(Uri uri)
        {
            _ = Launcher.OpenAsync(uri);
        }

        /// <summary>
        /// Ends the process, as the Android app does.
        /// </summary>
        public void CloseApplication()
        {
            Console.WriteLine("*** the app closed itself");
            Environment.Exit(0);
        }

        /// <summary>
        /// Opens the app's page in the system settings (Android's "package:" settings address).
        /// </summary>
        public async Task OpenAppSettings()
        {
            await Launcher.OpenAsync(new Uri($"package:{AppInfo.Current.PackageName}"));
        }

        /// <summary>
        /// There is no screen to keep on here.
        /// </summary>
        public void KeepScreenOn(bool value)
        {
        }

        /// <summary>
        /// The Android release this device reports (Android 13).
        /// </summary>
        public int GetAndroidVersion() => 13;
    }
}
