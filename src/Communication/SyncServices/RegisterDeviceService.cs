/*
 * Registers the device with the sync backend by posting a registration code with metadata, and
 * returns the server's boolean answer. The code is never sent as typed: it is trimmed, hashed with
 * SHA-512 and sent as hyphen-separated hex text. Before any request the call fails when network
 * devices are disabled, and it installs a new cancellation token source on the web client for this
 * request.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Communication.SyncServices;

public class RegisterDeviceService : CancelableProcessBaseSyncService, IRegisterDeviceService
{
    private readonly IConnectionStateService _connectionStateService;
    private readonly ISyncWebClient _syncWebClient;
    private readonly IConstService _consts;

    public RegisterDeviceService(
        ISyncWebClient syncWebClient,
        IAppSettingsHelper appSettings,
        ILoggerManager loggerManager, IConnectionStateService connectionStateService, IConstService consts) : base(appSettings, loggerManager)
    {
        _syncWebClient = syncWebClient;
        _loggerManager = loggerManager;
        _connectionStateService = connectionStateService;
        _consts = consts;
    }

    public async Task<bool> Register(string registerCode, string metadata)
    {
        _loggerManager.Start();
        if (_connectionStateService.NetworkDevicesDisabled())
        {
            throw new NetworkException(ErrorCode.NetworkNotEnabled);
        }
        // Each call creates a new token source and gives the same instance to the web client, so
        // the service and the client share one source for this call.
        _cancellationTokenSource = new CancellationTokenSource();
        _syncWebClient.CancellationTokenSource = _cancellationTokenSource;

        var url = string.Format(_consts.ApiEndpoints.RegisterDevice);
        var data = new DeviceRegistrationDto()
        {
            PassCode = GetHashed(registerCode),
            Metadata = metadata,
        };
        var result = await _syncWebClient.Post<CommunicationDto<bool>>(url, data);
        _loggerManager.End();
        return result.Data;
    }

    private string GetHashed(string passCode)
    {
        // Null or empty codes are not hashed, and an empty PassCode is sent in their place.
        if (string.IsNullOrEmpty(passCode)) return string.Empty;

        string hash;

        using (var sha512 = SHA512.Create())
        {
            // SHA-512 yields 64 bytes, and BitConverter.ToString writes each byte as two uppercase
            // hex digits joined by hyphens. Bytes 0x0A and 0xFF become "0A-FF", and the full hash
            // is 191 characters.
            hash = BitConverter.ToString(sha512.ComputeHash(Encoding.UTF8.GetBytes(passCode.Trim())));
        }

        return hash;
    }
}
