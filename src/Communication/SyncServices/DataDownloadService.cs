/*
 * Fetches sync data from the server and writes it to the local database. DownloadAsync creates a
 * fresh cancellation source and shares it with the web client, checks the network, and reports
 * progress. It then posts the sync dates, applies any factory reset the server asks for, and
 * rethrows a server-side exception. Finally it stores the web config settings, passes the payload
 * to UpdateDBWithDownloadedData and returns the server's sync time. UpdateDBWithDownloadedData
 * reads old scaffold and requisition data before the executors write the download, then hands
 * those snapshots to the request and work package updaters.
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
using ZalreTia.Communication.Interfaces;

namespace ZalreTia.Communication.SyncServices
{
    /// <summary>
    /// Relies on members inherited from the base class: _cancellationTokenSource, _appSettings and
    /// _loggerManager.
    /// </summary>
    public class DataDownloadService : CancelableProcessBaseSyncService, IDataDownloadService
    {
        private readonly IAppService _appService;
        private readonly IDataSyncExecutor _dataSyncExecutor;
        private readonly IConnectionStateService _connectionStateService;
        private readonly ISyncWebClient _syncWebClient;
        private readonly IConstService _consts;
        private readonly IAppDataContainerService _appDataContainerService;
        private readonly IDataCleanerExecutor _dataCleanerExecutor;
        private readonly IRequestDownloadUpdaterDataService _requestDownloadUpdaterDataService;
        private readonly IWorkPackageUpdaterDataService _workPackageUpdaterDataService;
        private readonly IDataRetentionHelper _dataRetention;

        public DataDownloadService(
            ISyncWebClient syncWebClient,
            IAppSettingsHelper appSettings,
            ILoggerManager loggerManager,
            IDataSyncExecutor dataSyncExecutor,
            IConnectionStateService connectionStateService,
            IAppService appService,
            IConstService consts,
            IAppDataContainerService appDataContainerService,
            IDataCleanerExecutor dataCleanerExecutor,
            IRequestDownloadUpdaterDataService requestDownloadUpdaterDataService,
            IWorkPackageUpdaterDataService workPackageUpdaterDataService,
            IDataRetentionHelper dataRetention
        ) : base(appSettings, loggerManager)
        {
            _syncWebClient = syncWebClient;
            _dataSyncExecutor = dataSyncExecutor;
            _loggerManager = loggerManager;
            _connectionStateService = connectionStateService;
            _appService = appService;
            _consts = consts;
            _appDataContainerService = appDataContainerService;
            _dataCleanerExecutor = dataCleanerExecutor;
            _requestDownloadUpdaterDataService = requestDownloadUpdaterDataService;
            _workPackageUpdaterDataService = workPackageUpdaterDataService;
            _dataRetention = dataRetention;
        }

        /// <summary>
        /// Downloads all data from the server using the sync data time period and saves it to the database.
        /// </summary>
        public async Task<DateTime> DownloadAsync()
        {
            _loggerManager.Start(
                methodName: $"{nameof(DownloadAsync)}"
            );

            // A new source for every call starts uncancelled, so a cancel from an earlier run does
            // not stop this one. The web client gets the same source, so one cancel covers both
            // the request and the check below.
            _cancellationTokenSource = new CancellationTokenSource();
            _syncWebClient.CancellationTokenSource = _cancellationTokenSource;
            _syncWebClient.SetTimeout(300);

            // Checked before any progress report or request, so a disabled network ends the call
            // without contacting the server.
            if (_connectionStateService.NetworkDevicesDisabled())
            {
                throw new NetworkException(ErrorCode.NetworkNotEnabled);
            }

            WorkProgressChangedHandler?.Invoke(new SyncProgressInfo
            {
                SyncStep = SyncStep.Downloading
            });

            // The sync dates from the retention helper are the request body, so they decide which
            // time period the server returns.
            var syncDatesDto = await _dataRetention.GetSyncDatesDto();

            var serverResponse = await _syncWebClient.Post<CommunicationDto<SyncDto>>(
                _consts.ApiEndpoints.GetSyncData,
                syncDatesDto);

            // The reset runs before the cancellation and exception checks, so a reset the server
            // asks for still happens even if this call then throws.
            if (serverResponse.MobileAppFactoryResetReason != MobileAppFactoryResetReason.NotSet)
            {
                await _appService.Reset(serverResponse.MobileAppFactoryResetReason);
            }

            // Runs after the request returns and before anything is saved locally, so a cancel
            // during the request leaves settings and database untouched.
            _cancellationTokenSource.Token.ThrowIfCancellationRequested();

            // A failed request comes back as a reply that carries its exception and no data.
            if (serverResponse.Exception != null)
            {
                throw serverResponse.Exception;
            }

            // Saved before the database update, so these settings stay stored even if the update
            // below fails.
            _appSettings.SaveAppSetting(_consts.AppSettings.WEB_CONFIG_SETTINGS, serverResponse.Data.WebConfigSettings);

            await UpdateDBWithDownloadedData(serverResponse.Data);

            // The returned time comes from the server's reply, not the local clock.
            var result = serverResponse.Data.SyncDateTime;

            _loggerManager.End(
                "5964625",
                methodName: $"{nameof(DownloadAsync)}"
            );

            return result;
        }


        public async Task UpdateDBWithDownloadedData(SyncDto syncData)
        {
            _loggerManager.Start(
                methodName: $"{nameof(UpdateDBWithDownloadedData)}"
            );

            // Read before UpdateAfterDownload writes the new data, so this snapshot holds the
            // scaffold state from before this download.
            var scaffoldDtoCache = await _requestDownloadUpdaterDataService.GetScaffoldDtoList(
                syncData.Scaffolds.Select(s => s.Id).ToList()
            );

            // Also read before the download is written, so the requisition snapshot reflects the
            // old rows.
            var requisitionListCache = _workPackageUpdaterDataService.GetOldRequisitionList(
                syncData.Requisitions.Select(s => s.Id).ToList()
            );

            // Order matters: the download is written, duplicates are removed, and the app data
            // container is refilled before the updaters below run.
            await _dataSyncExecutor.UpdateAfterDownload(syncData);
            await _dataCleanerExecutor.RemoveDuplicatedData(syncData);
            await _appDataContainerService.FillAsync();

            // A missing setting counts as false, so the updates run. They are skipped only when
            // the first-download flag is stored as true.
            if (!_appSettings.GetAppSettingOrDefault(_consts.AppSettings.IS_FIRST_DOWNLOAD, false))
            {
                await _requestDownloadUpdaterDataService.UpdateWithScaffold(syncData, scaffoldDtoCache);
                await _requestDownloadUpdaterDataService.UpdateWithChangedTemplateOrCriteria(syncData);
                await _requestDownloadUpdaterDataService.UpdateWithDeletedTemplate(syncData);

                // Work packages get the same scaffold snapshot as requests, after the request
                // updates have run.
                await _workPackageUpdaterDataService.UpdateWithScaffold(syncData, scaffoldDtoCache);
                await _workPackageUpdaterDataService.UpdateWithRequisition(syncData, requisitionListCache);
            }

            _loggerManager.End(
                "1732095",
                methodName: $"{nameof(UpdateDBWithDownloadedData)}"
            );
        }
    }
}
