/*
 * Asks the server whether new data exists since the device's last sync. CheckNewDataAsync first
 * creates a fresh cancellation source and gives it to the web client, so the inherited Cancel can
 * stop the request. It then refuses to go on when neither Wi-Fi nor cellular is available. Finally
 * it posts the stored last-sync dates from the data retention helper to the new-data endpoint and
 * returns the server's CommunicationDto unchanged.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Communication.SyncServices;

public class CheckNewDataSyncService : CancelableProcessBaseSyncService, ICheckNewDataSyncService
{
    private readonly IConnectionStateService _connectionStateService;
    private readonly ISyncWebClient _syncWebClient;
    private readonly IConstService _consts;
    private readonly IDataRetentionHelper _dataRetention;

    public CheckNewDataSyncService(ISyncWebClient syncWebClient, IConnectionStateService connectionStateService, 
        IAppSettingsHelper appSettingsHelper, ILoggerManager loggerManager, IConstService consts, IDataRetentionHelper dataRetention)
        : base(appSettingsHelper, loggerManager)
    {
        _syncWebClient = syncWebClient;
        _connectionStateService = connectionStateService;
        _consts = consts;
        _dataRetention = dataRetention;
    }

    /// <summary>
    /// Checks the new data.
    /// </summary>
    public async Task<CommunicationDto<bool>> CheckNewDataAsync()
    {
        _loggerManager.Start();

        // A new source is created on every call, so a cancellation left over from an earlier check
        // does not cancel this one; the web client reads its Token when it sends.
        _cancellationTokenSource = new CancellationTokenSource();
        _syncWebClient.CancellationTokenSource = _cancellationTokenSource;

        if (_connectionStateService.NetworkDevicesDisabled())
        {
            // Thrown before any request goes out; on this path the logger's End is never reached.
            throw new NetworkException(ErrorCode.NetworkNotEnabled);
        }

        var lastSyncDatesDto = await _dataRetention.GetSyncDatesDto();

        // Post catches its own failures and returns a CommunicationDto<bool> built around the
        // exception, so network and server errors reach the caller inside the result rather than
        // as a throw.
        var communicationDto = await _syncWebClient.Post<CommunicationDto<bool>>(_consts.ApiEndpoints.NewDataExists, lastSyncDatesDto);

        _loggerManager.End();
        return communicationDto;
    }
}
