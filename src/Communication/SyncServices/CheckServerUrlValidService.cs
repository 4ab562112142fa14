/*
 * Checks a candidate server address in two ways. IsUrlFormatCorrect tests its shape locally, and
 * ValidateServerUrlAsync sends a GET to the connection-check endpoint at that address.
 * ValidateServerUrlAsync returns whether the reply had a success status. The web client's timeout
 * is set in the constructor, before any check can run.
 */
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Communication.SyncServices;

public class CheckServerUrlValidService : ICheckServerUrlValidService
{
    private readonly IUserManager _userManager;
    private readonly IConnectionStateService _connectionStateService;
    private readonly ISyncWebClient _syncWebClient;
    private readonly IAppSettingsHelper _appSettings;
    private readonly ILoggerManager _loggerManager;
    private readonly IConstService _consts;

    public CheckServerUrlValidService(ISyncWebClient syncWebClient, IUserManager userManager, IConnectionStateService connectionStateService, IAppSettingsHelper appSettingsHelper, ILoggerManager loggerManager, IConstService consts)
    {
        _syncWebClient = syncWebClient;
        // Passed straight through to the injected HTTP client service as soon as this service is
        // built.
        _syncWebClient.SetTimeout(20);
        _userManager = userManager;
        _appSettings = appSettingsHelper;
        _connectionStateService = connectionStateService;
            _loggerManager = loggerManager;
        _consts = consts;
    }

    /// <summary>
    /// Validates the server URL async.
    /// </summary>
    /// <param name="serverUrl">The server URL.</param>
    public async Task<bool> ValidateServerUrlAsync(string serverUrl)
    {
        _loggerManager.Start();
        if (_connectionStateService.NetworkDevicesDisabled())
        {
            throw new NetworkException(ErrorCode.NetworkNotEnabled);
        }

        // serverUrl takes the place of the stored server address for this one request, and the
        // endpoint is appended as plain text, so serverUrl needs its trailing slash. A non-success
        // status returns false, while timeouts and send errors are not caught here and reach the
        // caller.
        var isServerUrlValid = await _syncWebClient.CheckServerExists(_consts.ApiEndpoints.IsServerConnectionAvailable, serverUrl);
        _loggerManager.End();
        return isServerUrlValid;
    }

    public bool IsUrlFormatCorrect(string url)
    {
        if (!url.StartsWith("https://"))
            return false;
        if (!url.EndsWith("/api/"))
            return false;
        // The final parse accepts either an absolute or a relative URI.
        return Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out _);
    }
}
