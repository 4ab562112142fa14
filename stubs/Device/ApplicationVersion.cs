// Stand-in for the Android class ZalreTia.Forms.Services.ApplicationVersion, written for this build.
using System.Reflection;
using ZalreTia.Interfaces;

namespace ZalreTia.Forms.Services;

/// <summary>
/// Class ApplicationVersion
///
/// Gets the current version and build for the application, from the app's assembly.
/// </summary>
public class ApplicationVersion : IApplicationVersion
{
    private static readonly Assembly AppAssembly = typeof(ApplicationVersion).Assembly;

    /// <summary>
    /// Gets the version of the application (major.minor.build of the assembly version).
    /// </summary>
    public string GetVersion()
    {
        return AppAssembly.GetName().Version.ToString(3);
    }

    /// <summary>
    /// Gets the build of the application (the revision of the assembly version).
    /// </summary>
    public int GetBuild()
    {
        return AppAssembly.GetName().Version.Revision;
    }

    /// <summary>
    /// Gets the name of the application (the assembly's product name, else its name).
    /// </summary>
    public string GetCodeName()
    {
        return AppAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? AppAssembly.GetName().Name;
    }

    /// <summary>
    /// Gets the id of this machine, in place of Android's ANDROID_ID.
    /// </summary>
    public string GetSimulatorId()
    {
        return Environment.MachineName;
    }
}
