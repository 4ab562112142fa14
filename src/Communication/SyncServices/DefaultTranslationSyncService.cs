/*
 * Downloads the default translation data from the server, for a culture or for none, and passes it
 * to the data sync executor for storage. Each call makes a fresh cancellation source and shares it
 * with the web client, so one cancel reaches both the request and the check that comes before
 * storage. If network devices are off, the call throws before any request is made. Cancellation is
 * checked only after the download has finished and before anything is stored.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Communication.Interfaces;
using System.Threading.Tasks;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;

namespace ZalreTia.Communication.SyncServices
{
    public class DefaultTranslationSyncService : CancelableProcessBaseSyncService, IDefaultTranslationSyncService
    {
        private readonly IDataSyncExecutor _dataSyncExecutor;
        private readonly IConnectionStateService _connectionStateService;
        private readonly ISyncWebClient _syncWebClient;
        private readonly IConstService _consts;

        public DefaultTranslationSyncService(IAppSettingsHelper appSettings, IConnectionStateService connectionStateService, ISyncWebClient syncWebClient, ILoggerManager loggerManager, IDataSyncExecutor dataSyncExecutor, IConstService consts) 
            : base(appSettings, loggerManager)
        {
            _connectionStateService = connectionStateService;
            _syncWebClient = syncWebClient;
            _dataSyncExecutor = dataSyncExecutor;
            _consts = consts;
        }

        public async Task DownloadDefaultTranslationAsync(string culture)
        {
            _loggerManager.Start();
            // This replaces the source held by the base class from any earlier call, so a cancel
            // aimed at an earlier run does not affect this one.
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();

            if (_connectionStateService.NetworkDevicesDisabled())
            {
                throw new NetworkException(ErrorCode.NetworkNotEnabled);
            }

            // With the same source on the web client, a cancel can stop the request in flight as
            // well as trip the check below.
            _syncWebClient.CancellationTokenSource = _cancellationTokenSource;

            // A null or empty culture calls the bare endpoint, while a culture such as "de-DE"
            // becomes the suffix "<endpoint>/de-DE".
            string methodWithParamsUrlPart = string.IsNullOrEmpty(culture) ? _consts.ApiEndpoints.DefaultTranslationEndpoint : $"{_consts.ApiEndpoints.DefaultTranslationEndpoint}/{culture}";
            CommunicationDto<SyncDto> response = await _syncWebClient.Get<CommunicationDto<SyncDto>>(methodWithParamsUrlPart);
            SyncDto syncDto = response.Data;

            // A cancel that arrives while the response is in flight stops the call here, before
            // the executor writes anything.
            _cancellationTokenSource.Token.ThrowIfCancellationRequested();

            await _dataSyncExecutor.InsertDefaultLanguage(syncDto);
               
            _loggerManager.End("6068753");
        }
    }
}
