/*
 * Fetches user-related data from the sync backend and applies it on the device. Each public method
 * first throws when network devices are disabled. It then creates a fresh cancellation token
 * source, shares it with the web client and calls one endpoint. A response that carries a
 * factory-reset reason goes to the app service's reset instead of being processed. Downloading the
 * user stores the user and its logging level, then calls DeleteAllIfNoRights on the piecework,
 * movement and inspection data services and the lem manager.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Communication.SyncServices;

public class UserSyncService : CancelableProcessBaseSyncService, IUserSyncService
{
    private readonly IConnectionStateService _connectionStateService;
    private readonly ISyncWebClient _syncWebClient;
    private readonly IUserManager _userManager;
    private readonly IAppService _appService;
    private readonly IConstService _consts;
    private readonly IMovementDataService _movementDataService;
    private readonly IInspectionDataService _inspectionDataService;
    private readonly ILemManager _lemManager;
    private readonly IPieceworkDataService _pieceworkDataService;
    private readonly IDiagnosticService _diagnosticService;

    public UserSyncService(
        IAppSettingsHelper appSettings,
        IConnectionStateService connectionStateService,
        ISyncWebClient syncWebClient,
        IUserManager userManager,
        ILoggerManager loggerManager,
        IAppService appService,
        IConstService consts,
        IMovementDataService movementDataService, 
        IInspectionDataService inspectionDataService, 
        ILemManager lemManager, 
        IPieceworkDataService pieceworkDataService, IDiagnosticService diagnosticService) : base(appSettings, loggerManager)
    {
        _connectionStateService = connectionStateService;
        _syncWebClient = syncWebClient;
        _userManager = userManager;
        _appService = appService;
        _consts = consts;
        _movementDataService = movementDataService;
        _inspectionDataService = inspectionDataService;
        _lemManager = lemManager;
        _pieceworkDataService = pieceworkDataService;
        _diagnosticService = diagnosticService;
    }

    public async Task DownloadUserAsync()
    {
        _loggerManager.Start();
        // Checked before any token source is created, so a disabled network fails without touching
        // the web client.
        if (_connectionStateService.NetworkDevicesDisabled())
        {
            throw new NetworkException(ErrorCode.NetworkNotEnabled);
        }
        _cancellationTokenSource = new CancellationTokenSource();
        _syncWebClient.CancellationTokenSource = _cancellationTokenSource;

        var result = await _syncWebClient.Get<CommunicationDto<UserModel>>(_consts.ApiEndpoints.UsersEndpoint);
        // Any reason other than NotSet makes the app reset, and the returned user data is ignored.
        if (result.MobileAppFactoryResetReason != MobileAppFactoryResetReason.NotSet)
        {
            await _appService.Reset(result.MobileAppFactoryResetReason);
        }
        else
        {
            var userModel = result.Data;

            // The user is updated first, so the purge calls below run only after the new user data
            // is in place.
            await _userManager.UpdateUser(userModel);
            _diagnosticService.SetLoggingLevel(userModel.LogLevel);

            await _pieceworkDataService.DeleteAllIfNoRights();
            await _movementDataService.DeleteAllIfNoRights();
            await _inspectionDataService.DeleteAllIfNoRights();
            await _lemManager.DeleteAllIfNoRights();
            // Cancellation is checked once, after the update and all four purges have completed. A
            // cancelled call then throws OperationCanceledException and skips End.
            _cancellationTokenSource.Token.ThrowIfCancellationRequested();
        }
        _loggerManager.End();
    }

    public async Task ClearMessageFromBackend()
    {
        _loggerManager.Start();
        if (_connectionStateService.NetworkDevicesDisabled())
        {
            throw new NetworkException(ErrorCode.NetworkNotEnabled);
        }
        _cancellationTokenSource = new CancellationTokenSource();
        _syncWebClient.CancellationTokenSource = _cancellationTokenSource;

        var result = await _syncWebClient.Get<CommunicationDto<bool>>(_consts.ApiEndpoints.ClearMessageFromBackend);
        _loggerManager.End();
    }

    public async Task<string> AuthenticateHelpUser()
    {
        _loggerManager.Start();
        if (_connectionStateService.NetworkDevicesDisabled())
        {
            throw new NetworkException(ErrorCode.NetworkNotEnabled);
        }
        _cancellationTokenSource = new CancellationTokenSource();
        _syncWebClient.CancellationTokenSource = _cancellationTokenSource;

        // Returns the string the endpoint places in Data, unchanged.
        var result = await _syncWebClient.Get<CommunicationDto<string>>(_consts.ApiEndpoints.AuthenticateHelpUser);
        _loggerManager.End();
        return result.Data;
    }

    public async Task<List<JobsitesInfo>> GetAvailableJobsiltesForUser()
    {
        _loggerManager.Start();
        // Starts empty, so a reset response returns an empty list.
        var ret = new List<JobsitesInfo>();

        if (_connectionStateService.NetworkDevicesDisabled())
        {
            throw new NetworkException(ErrorCode.NetworkNotEnabled);
        }
        _cancellationTokenSource = new CancellationTokenSource();
        _syncWebClient.CancellationTokenSource = _cancellationTokenSource;

        var result = await _syncWebClient.Get<CommunicationDto<List<JobsiteModel>>>(_consts.ApiEndpoints.AssignedJobsites);
        if (result.MobileAppFactoryResetReason != MobileAppFactoryResetReason.NotSet)
        {
            await _appService.Reset(result.MobileAppFactoryResetReason);
        }
        else
        {
            // Only Id and Label are copied from each jobsite. Data must not be null here, because
            // it is enumerated directly.
            foreach (var jobsite in result.Data)
            {
                ret.Add(new JobsitesInfo
                {
                    Id = jobsite.Id,
                    Label = jobsite.Label,
                });
            }

            // Checked after the list is built, so a cancelled call throws instead of returning the
            // list.
            _cancellationTokenSource.Token.ThrowIfCancellationRequested();
        }
        _loggerManager.End();
        return ret;
    }
}
