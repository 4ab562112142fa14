/*
 * Uploads diagnostic material to the server. The first kind is the current jobsite's database
 * file, sent as a raw stream. The second is each log file, sent as a zipped copy and, when it
 * holds selected error entries, also as parsed records. Both methods throw when network devices
 * are off, give the web client a fresh cancellation source, and build upload names from the short
 * installation id and the current user's id. SendLogs deletes each log file once its uploads
 * return and clears the in-memory sink after the last file.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace ZalreTia.Communication.SyncServices
{
    public class DiagnosticSyncService : CancelableProcessBaseSyncService, IDiagnosticSyncService
    {
        private readonly IConnectionStateService _connectionStateService;
        private readonly ISyncWebClient _syncWebClient;
        private readonly IDiagnosticService _diagnosticService;
        private readonly IConstService _consts;
        private readonly IFileHelper _fileHelper;
        private readonly IContinuationHelper _continuationHelper;
        private readonly ILogParser _logParser;
        private readonly IUserManager _userManager;
        private readonly IDbManager _dbManager;
        private readonly IJobsitesInfoHelper _jobsitesInfoHelper;

        public DiagnosticSyncService(IConnectionStateService connectionStateService, ISyncWebClient syncWebClient, IDiagnosticService diagnosticService, IAppSettingsHelper appSettingsHelper, ILoggerManager loggerManager, IConstService consts, IFileHelper fileHelper,
            IContinuationHelper continuationHelper, ILogParser logParser, IUserManager userManager, IDbManager dbManager, IJobsitesInfoHelper jobsitesInfoHelper) : base(appSettingsHelper, loggerManager)
        {
            _connectionStateService = connectionStateService;
            _syncWebClient = syncWebClient;
            _diagnosticService = diagnosticService;
            _consts = consts;
            _fileHelper = fileHelper;
            _continuationHelper = continuationHelper;
            _logParser = logParser;
            _userManager = userManager;
            _dbManager = dbManager;
            _jobsitesInfoHelper = jobsitesInfoHelper;
        }

        public async Task SendDb()
        {
            _loggerManager.Start();
            if (_connectionStateService.NetworkDevicesDisabled())
            {
                throw new NetworkException(ErrorCode.NetworkNotEnabled);
            }

            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
            _syncWebClient.CancellationTokenSource = _cancellationTokenSource;
            
            // When no user is signed in, `?.` yields null, and string concatenation turns null
            // into empty, so the name then holds "_dataBase__".
            string mobileAppUserId = _userManager.CurrentUser?.MobileAppUserId;
            string shortInstallationId = _appSettings.GetShortInstallationId();

            // The UTC timestamp goes down to milliseconds and uses hyphens instead of colons, so
            // the name contains no colon.
            string partialDbName = shortInstallationId + "_dataBase_" + mobileAppUserId + "_" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH-mm-ss-fff");
            // The database goes to the same stream endpoint as the zipped logs, and only the
            // ".db3" extension in the fileName query marks it apart.
            string methodWithParamsUrlPart = _consts.ApiEndpoints.LogsAsStreamEndpoint + "?fileName=" + partialDbName + ".db3";

            // The path depends on the current jobsite id, and the using block disposes the stream
            // once the upload returns.
            using (FileStream fs = File.OpenRead(_dbManager.GetDbPath(_jobsitesInfoHelper.GetCurrentJobsiteId())))
            {
                // The stream is moved to the start so the upload begins at the first byte.
                fs.Seek(0, SeekOrigin.Begin);
                await _syncWebClient.PostAsStream<CommunicationDto<LogDto>>(methodWithParamsUrlPart, fs);
            }
            
            _loggerManager.End("2514680");
        }

        public async Task SendLogs()
        {
            _loggerManager.Start();
            // This runs before the network check, so it happens even when the method then throws.
            _diagnosticService.InitializeLoggerManager();
            if (_connectionStateService.NetworkDevicesDisabled())
            {
                throw new NetworkException(ErrorCode.NetworkNotEnabled);
            }

            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
            _syncWebClient.CancellationTokenSource = _cancellationTokenSource;
            
            var logs = _diagnosticService.GetAllLogs();
            logs.Reverse();

            string mobileAppUserId = _userManager.CurrentUser?.MobileAppUserId;
            string shortInstallationId = _appSettings.GetShortInstallationId();

            foreach (string log in logs)
            {
                string content = File.ReadAllText(log);
                // One derived name serves as both the ".zip" upload name and the ".txt" entry
                // inside the archive.
                string zipFileName = _logParser.GetZippedLogFileName(content, shortInstallationId);
                string methodWithParamsUrlPart = _consts.ApiEndpoints.LogsAsStreamEndpoint + "?fileName=" + zipFileName + ".zip";
                
                var parsedLogs = _logParser.Parse(content, mobileAppUserId, shortInstallationId);
                var selectedLogsToUpload = _diagnosticService.SelectLogDtoToUpload(parsedLogs, LogLevel.Error);
                
                using (var zipStream = new MemoryStream())
                {
                    // leaveOpen is true so the MemoryStream stays usable after the archive is
                    // disposed, and disposing the archive is what finishes writing it, so the
                    // upload must come after this block.
                    using (ZipArchive archive = new ZipArchive(zipStream, ZipArchiveMode.Create, true))
                    {
                        var zipEntry = archive.CreateEntry(zipFileName + ".txt");
                        using (var entryStream = zipEntry.Open())
                        using (var streamWriter = new StreamWriter(entryStream))
                        {
                            streamWriter.Write(content);
                        }
                    }

                    // Writing the archive leaves the position at the end, and without the rewind
                    // the stream upload would send no bytes.
                    zipStream.Seek(0, SeekOrigin.Begin);

                    // The parsed-record post is skipped when nothing was selected, but the zipped
                    // file is uploaded in every case.
                    if (selectedLogsToUpload.Count > 0)
                    {
                        await _syncWebClient.Post<CommunicationDto<LogDto>>(_consts.ApiEndpoints.LogsEndpoint, selectedLogsToUpload);
                    }
                    
                    await _syncWebClient.PostAsStream<CommunicationDto<LogDto>>(methodWithParamsUrlPart, zipStream);
                }

                // The file is deleted only after both posts have returned, and if a post throws,
                // this file and the ones after it stay on disk.
                File.Delete(log);
            }
            
            // The sink is cleared only when every file has been processed without an exception.
            _diagnosticService.ClearMemSink();
            _loggerManager.End("2514688");
        }
    }
}
