using Android.Content.PM;
using ZalreTia.Interfaces;

namespace ZalreTia.Forms.Services;

/// <summary>
/// Class ApplicationVersion
///
/// Gets the current  version and build for the application.
/// </summary>
public class ApplicationVersion : IApplicationVersion
{
    /// <summary>
    /// Gets the version of the application.
    /// </summary>
    public string GetVersion()
    {
        var context = Android.App.Application.Context;
        // The flags value 0 asks for no extra package details; only the version name is read.
        return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
    }

    /// <summary>
    /// Gets the build of the application.
    /// </summary>
    public int GetBuild()
    {
        var context = Android.App.Application.Context;
        // VersionCode is the integer build number of the package.
        return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode;
    }

    /// <summary>
    /// Gets the name of the code.
    /// </summary>
    public string GetCodeName()
    {
        var context = Android.App.Application.Context;
        PackageManager packageManager = context.PackageManager;
        // LoadLabel returns the app name shown to the user, which may be localised.
        return packageManager.GetApplicationInfo(context.PackageName, 0).LoadLabel(packageManager);
    }

    /// <summary>
    /// Gets the Android Simulator Id. A new id is generated when a simulator is created.
    /// </summary>
    public string GetSimulatorId()
    {
        var context = Android.App.Application.Context;

        // This reads Settings.Secure.ANDROID_ID, which depends on the device and signing key and
        // not only on an emulator.
        return Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);
    }
}
