namespace ZalreTia.Interfaces.Communication.SyncServices;

/// <summary>
/// Cancelable device registration with a code and metadata, returning a bool.
/// </summary>
public interface IRegisterDeviceService : ICancelableProcessBaseSyncService
{
    Task<bool> Register(string registerCode, string metadata);
}
