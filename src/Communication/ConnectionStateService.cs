/*
 * Reports whether the device lacks both a Wi-Fi and a cellular connection, using the .NET MAUI
 * Connectivity API. The sync services call it before contacting the server.
 */
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using Microsoft.Maui.Networking;

namespace ZalreTia.Communication;

public class ConnectionStateService : IConnectionStateService
{
    private readonly IConstService _consts;
    private readonly ILoggerManager _loggerManager;
    private readonly IUITestService _uiTestService;

    private bool? _isConnected;

    public ConnectionStateService(IConstService consts, ILoggerManager loggerManager)
    {
        _consts = consts;
        _loggerManager = loggerManager;
    }

    /// <summary>
    /// True only when both profiles are absent, so a device whose only profile is Ethernet or
    /// Bluetooth still counts as having networking disabled.
    /// </summary>
    public bool NetworkDevicesDisabled() => !Connectivity.Current.ConnectionProfiles.Contains(ConnectionProfile.WiFi) &&
                                            !Connectivity.Current.ConnectionProfiles.Contains(ConnectionProfile.Cellular);

}
