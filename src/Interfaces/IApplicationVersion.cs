namespace ZalreTia.Interfaces;

/// <summary>
/// Supplies the app version, build number, code name and simulator id.
/// </summary>
public interface IApplicationVersion
{
    string GetVersion();

    int GetBuild();
    
    string GetCodeName();

    string GetSimulatorId();
}
