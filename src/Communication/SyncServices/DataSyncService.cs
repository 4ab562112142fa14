/*
 * Synchronizes the app's local database with a server in one run. The run downloads fresh data,
 * then uploads local LEMs (with their work packages, movements, piecework and worker hours),
 * movements not linked to a LEM, inspections, requests and daily scaffold work logs, and then
 * downloads again. SyncAsync drives the steps in a fixed order. Each upload method posts items one
 * at a time and records failures as summary items in the sync operation info service. On success
 * it remaps ids in stored image and signature info, deletes the local copy and appends to a
 * per-kind list field. Those lists are read afterwards by the Check…NewIds methods and
 * PrepareSummary, and one cancellation token source per run is shared with the web client and
 * checked between items.
 */
using Newtonsoft.Json;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.CustomExceptions;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.ViewModel.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ZalreTia.Communication.SyncServices
{
    /// <summary>
    /// The logger, the cancellation token source and the progress handler used throughout are not
    /// declared in this class, so they come from the base class, which also receives the app
    /// settings and logger manager.
    /// </summary>
    public class DataSyncService : CancelableProcessBaseSyncService, IDataSyncService
    {
        #region injections
        readonly IImageStorageService _imageStorageService;
        readonly IAppService _appService;
        readonly ILemManager _lemManager;
        readonly IPersonManager _personManager;
        readonly IContinuationHelper _continuationHelper;
        readonly IUiCultureFormatHelper _uiCultureFormatHelper;

        readonly IConnectionStateService _connectionStateService;
        readonly ISyncWebClient _syncWebClient;
        readonly ISynchronizationService _synchronizationService;
        readonly ITranslationService _translationService;
        readonly IConstService _consts;
        readonly IAppDataContainerService _appDataContainerService;
        readonly IMovementDataService _movementDataService;
        readonly IArticlesOfMovementDataService _articlesOfMovementDataService;
        /// <summary>
        /// In-memory collections of yards, scaffolds and suppliers, read synchronously when
        /// building summary labels and when resolving the scaffold of a work log.
        /// </summary>
        readonly IAppDataContainer _data;
        readonly IDataInconsistencyCheckerService _dataInconsistencyCheckerService;
        readonly IInspectionDataService _inspectionDataService;
        readonly IUserManager _userManager;
        readonly IInspectionSignatureStorageService _inspectionSignatureStorageService;
        readonly ILemSignatureStorageService _lemSignatureStorageService;
        readonly IInspectionService _inspectionService;
        readonly IPieceworkDataService _pieceworkDataService;
        readonly IPieceworkSignatureStorageService _pieceworkSignatureStorageService;
        readonly IScaffoldDataService _scaffoldDataService;
        readonly IRequestDataService _requestDataService;
        readonly IRequestSignatureStorageService _requestSignatureStorageService;
        readonly IDataDownloadService _dataDownloadService;
        readonly IRequestService _requestService;
        readonly ISyncOperationInfoService _syncOperationInfoService;
        readonly IImageStorageHelper _imageStorageHelper;
        /// <summary>
        /// Holds per-LEM readiness results; PrepareLemsToUpload looks each local LEM up here, and
        /// only LEMs with a result whose IsReadyToSync is true are uploaded.
        /// </summary>
        readonly ILemReadyToSyncValidationData _lemReadyToSyncValidationData;
        readonly IScaffoldWorkLogDataService _scaffoldWorkLogDataService;
        /// <summary>
        /// Supplies the sync-date payload sent to the download endpoint, stores the finish time
        /// returned by it, and provides the day windows used by GetInspectionShouldBeDownloaded.
        /// </summary>
        readonly IDataRetentionHelper _dataRetention;
        #endregion

        /// <summary>
        /// Per-kind records of items the server accepted during the current run. Each list is
        /// replaced with a new empty list at the start of its upload method. The Check…NewIds
        /// methods and PrepareSummary read them afterwards, so they must run after the uploads.
        /// </summary>
        List<UploadLemResultDto> _successfullyUploadedLems;
        List<MovementSyncValidationResult> _successfullyUploadedNotLinkedMovements;
        List<InspectionSyncValidationResult> _successfullyUploadedInspections;
        List<RequestSyncValidationResult> _successfullyUploadedRequests;
        List<WorkLogSyncValidationResult> _successfullyUploadedScaffoldWorkLog;

        /// <summary>
        /// The app settings and logger manager go to the base constructor; every other dependency
        /// is only stored for use by the sync methods.
        /// </summary>
        public DataSyncService
            (ISyncWebClient syncWebClient,
            IAppSettingsHelper appSettings,
            ILoggerManager loggerManager,
            ILemManager lemManager,
            IPersonManager personManager,
            IConnectionStateService connectionStateService,
            IImageStorageService imageStorageService,
            IAppService appService,
            IContinuationHelper continuationHelper,
            IUiCultureFormatHelper uiCultureFormatHelper
,
            ISynchronizationService synchronizationService,
            ITranslationService translationService,
            IConstService consts,
            IAppDataContainerService appDataContainerService,
            IMovementDataService movementDataService,
            IArticlesOfMovementDataService articlesOfMovementDataService,
            IAppDataContainer data,
            IDataInconsistencyCheckerService dataInconsistencyCheckerService,
            IInspectionDataService inspectionDataService,
            IUserManager userManager,
            IInspectionSignatureStorageService inspectionSignatureStorageService,
            ILemSignatureStorageService lemSignatureStorageService,
            IInspectionService inspectionService,
            IPieceworkDataService pieceworkDataService,
            IPieceworkSignatureStorageService pieceworkSignatureStorageService,
            IScaffoldDataService scaffoldDataService,
            IRequestDataService requestDataService,
            IRequestSignatureStorageService requestSignatureStorageService,
            IDataDownloadService dataDownloadService,
            IRequestService requestService,
            ISyncOperationInfoService syncOperationInfoService,
            IImageStorageHelper imageStorageHelper,
            ILemReadyToSyncValidationData lemReadyToSyncValidationData,
            IScaffoldWorkLogDataService scaffoldWorkLogDataService,
            IDataRetentionHelper dataRetention) : base(appSettings, loggerManager)
        {
            _syncWebClient = syncWebClient;
            _lemManager = lemManager;
            _personManager = personManager;
            _connectionStateService = connectionStateService;
            _imageStorageService = imageStorageService;
            _appService = appService;
            _continuationHelper = continuationHelper;
            _uiCultureFormatHelper = uiCultureFormatHelper;

            _synchronizationService = synchronizationService;
            _translationService = translationService;
            _consts = consts;
            _appDataContainerService = appDataContainerService;
            _movementDataService = movementDataService;
            _articlesOfMovementDataService = articlesOfMovementDataService;
            _data = data;
            _dataInconsistencyCheckerService = dataInconsistencyCheckerService;
            _inspectionDataService = inspectionDataService;
            _userManager = userManager;
            _inspectionSignatureStorageService = inspectionSignatureStorageService;
            _lemSignatureStorageService = lemSignatureStorageService;
            _inspectionService = inspectionService;
            _pieceworkDataService = pieceworkDataService;
            _pieceworkSignatureStorageService = pieceworkSignatureStorageService;
            _scaffoldDataService = scaffoldDataService;
            _requestDataService = requestDataService;
            _requestSignatureStorageService = requestSignatureStorageService;
            _dataDownloadService = dataDownloadService;
            _requestService = requestService;
            _syncOperationInfoService = syncOperationInfoService;
            _imageStorageHelper = imageStorageHelper;
            _lemReadyToSyncValidationData = lemReadyToSyncValidationData;
            _scaffoldWorkLogDataService = scaffoldWorkLogDataService;
            _dataRetention = dataRetention;
        }

        /// <summary>
        /// Runs one full sync. The steps are: check the network, check the server, download, and
        /// check whether inspections awaiting upload survived the download. If anything is left to
        /// upload, it uploads each kind in turn, downloads again, verifies the new server ids
        /// locally and builds the summary. The summary items come from the shared sync operation
        /// info service, which collects errors added at any step.
        /// </summary>
        public async Task<SyncOperationResult> SyncAsync()
        {
            // Start is paired with an End call carrying a tag; every return path of a method calls
            // End with its own tag.
            _loggerManager.Start();

            // A fresh token source is made per run and handed to the web client, so this class and
            // the client share the same cancellation state for this run.
            _cancellationTokenSource = new CancellationTokenSource();
            _syncWebClient.CancellationTokenSource = _cancellationTokenSource;

            // When network devices are disabled, the run ends with a NetworkException before any
            // server call is made.
            if (_connectionStateService.NetworkDevicesDisabled())
            {
                throw new NetworkException(ErrorCode.NetworkNotEnabled);
            }

            // The server check is awaited before the first download begins.
            await IsServerConnectionAvailable();

            WorkProgressChangedHandler?.Invoke(new SyncProgressInfo()
            {
                SyncStep = SyncStep.Downloading
            });

            // The dates read here are the ones the previous run saved, and they go out with the
            // download request.
            SyncDatesDto syncDatesDto = await _dataRetention.GetSyncDatesDto();

            // The ids of inspections awaiting upload are captured before the download, so
            // CheckIfInspectionsToUploadAreBroken can tell which ones the download removed from
            // the to-upload set.
            List<InspectionTaskModel> inspectionToUploadBeforeDownloadList = await _inspectionDataService.GetAllToUpload();
            // The saved value is the server's SyncDateTime from this download, so it can only be
            // stored once the download and the database update have returned.
            DateTime operationFinishDateTime = await DownloadNewData(syncDatesDto);
            await _dataRetention.SaveSyncDates(operationFinishDateTime);

            // Any inspection that was waiting for upload before the download and no longer is
            // afterwards is reported as harmed.
            await CheckIfInspectionsToUploadAreBroken(inspectionToUploadBeforeDownloadList);
            // Throws OperationCanceledException if cancellation was requested during the download.
            _cancellationTokenSource.Token.ThrowIfCancellationRequested();

            // Each kind is checked separately; the upload stages below run only if at least one of
            // these is true.
            bool isAnyLocalLem = await _synchronizationService.IsAnyLemToUpload();
            bool isAnyLocalMovement = await _synchronizationService.IsAnyMovementToUpload();
            bool isAnyLocalInspection = await _synchronizationService.IsAnyInspectionToUpload();
            bool isAnyRequestToUpload = await _synchronizationService.IsAnyRequestToUpload();
            bool isAnyDailyScaffoldWorkLogToUpload = await _synchronizationService.IsAnyScaffoldWorkLogToUpload();
            _cancellationTokenSource.Token.ThrowIfCancellationRequested();

            // With nothing local to upload, no second download happens; the result carries the
            // summary so far and the finish time of the first download.
            if (!isAnyLocalLem && !isAnyLocalMovement && !isAnyLocalInspection && !isAnyRequestToUpload && !isAnyDailyScaffoldWorkLogToUpload)
            {
                _loggerManager.End("5010501");
                return new SyncOperationResult()
                {
                    SyncSummaryItems = _syncOperationInfoService.GetItems(),
                    OperationFinishDateTime = operationFinishDateTime
                };
            }

            // Builds the validated LEM payloads; harmed LEMs have already been added to the
            // summary as errors inside this call.
            SyncOperationResult<List<UploadLemDataDto>> lemValidationAndLoadOperationResult = await PrepareLemsToUpload();
            // A failed preparation result is returned as-is, so no upload stage runs.
            if (!lemValidationAndLoadOperationResult.Success)
            {
                return lemValidationAndLoadOperationResult;
            }
            List<UploadLemDataDto> lemsValidatedForUpload = lemValidationAndLoadOperationResult.Value;
            _cancellationTokenSource.Token.ThrowIfCancellationRequested();

            // Each stage is wrapped in ContinueOnErrorAsync, and its outcome is not checked here.
            // The stages run in this fixed order: LEMs, unlinked movements, inspections, requests,
            // work logs.
            await _continuationHelper.ContinueOnErrorAsync(async () =>
            {
                await SyncLemsData(lemsValidatedForUpload);
            });

            await _continuationHelper.ContinueOnErrorAsync(UploadNotLinkedMovements);

            await _continuationHelper.ContinueOnErrorAsync(UploadInspections);

            await _continuationHelper.ContinueOnErrorAsync(UploadRequests);

            await _continuationHelper.ContinueOnErrorAsync(UploadScaffoldWorkLog);

            // A second download pulls the server's copies of what was just uploaded, carrying
            // server-assigned ids. The Check…NewIds calls below look those ids up in the local
            // database.
            await _continuationHelper.ContinueOnErrorAsync(async () =>
            {
                // The sync dates are re-read because the first download already saved new ones, so
                // this request asks only for changes since then.
                syncDatesDto = await _dataRetention.GetSyncDatesDto();
                DateTime downloadTime = await DownloadNewData(syncDatesDto);
                await _dataRetention.SaveSyncDates(downloadTime);
            });

            // These checks only add error items for uploaded records that cannot be found locally
            // under their new server id.
            await CheckLemsNewIds();

            await CheckNotLinkedMovementsNewIds();

            await CheckInspectionsNewIds();

            await CheckRequestsNewIds();

            // Success items are appended after all error items collected so far.
            await PrepareSummary();

            _cancellationTokenSource.Token.ThrowIfCancellationRequested();
            _loggerManager.End("8744755");
            // Unlike the early return, this result sets only the summary items.
            return new SyncOperationResult()
            {
                SyncSummaryItems = _syncOperationInfoService.GetItems()
            };
        }


        /// <summary>
        /// Looks up each label by the server's LemId. The local record was deleted after upload, so
        /// the label comes from the copy fetched by the second download or from the "no timesheet
        /// data" fallback text.
        /// </summary>
        private async Task PrepareSummaryForSuccessfulUploadedLems()
        {
            _loggerManager.Start();

            foreach (UploadLemResultDto successfulUploadedLem in _successfullyUploadedLems)
            {
                string lemLabel = await GetLemLabelForSummaryItem(successfulUploadedLem.LemId);
                // Only the label is set here; no Success flag or validation results are attached,
                // unlike the movement items.
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = lemLabel
                });
            }

            _loggerManager.End("8847897");
        }

        /// <summary>
        /// Movement success items carry the server's validation result and set Success to true
        /// explicitly.
        /// </summary>
        private void PrepareSummaryForSuccessfulUploadedNotLinkedMovements()
        {
            foreach (MovementSyncValidationResult successfulUploadedMovement in _successfullyUploadedNotLinkedMovements)
            {
                // The label embeds the server-assigned MovementId, not the local id.
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_Movement{0}"), successfulUploadedMovement.MovementId),
                    ValidationResultList = new List<ISyncValidationResult> { successfulUploadedMovement },
                    Success = true
                });
            }
        }

        /// <summary>
        /// Inspection items are built through AddSuccessfulSyncInspectionToSummary, which formats
        /// the server label through the inspection service.
        /// </summary>
        private void PrepareSummaryForSuccessfulUploadedInspections()
        {
            _loggerManager.Start();

            foreach (InspectionSyncValidationResult successfulUploadedInspection in _successfullyUploadedInspections)
            {
                AddSuccessfulSyncInspectionToSummary(successfulUploadedInspection.Label);
            }

            _loggerManager.End("8360815");
        }

        /// <summary>
        /// The server-returned Label fills the request caption's single placeholder.
        /// </summary>
        private void PrepareSummaryForSuccessfulUploadedRequests()
        {
            foreach (RequestSyncValidationResult successfulUploadedRequest in _successfullyUploadedRequests)
            {
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_RequestID{0}"), successfulUploadedRequest.Label),
                });
            }
        }

        /// <summary>
        /// The caption has two placeholders: the first takes the scaffold label and the second the
        /// logged day.
        /// </summary>
        private void PrepareSummaryForSuccessfulUploadedScaffoldWorkLog()
        {
            foreach (WorkLogSyncValidationResult successfulUploadedScaffoldWorkLog in _successfullyUploadedScaffoldWorkLog)
            {
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_Daily{0}ScaffoldUseLoggedOn{1}"), successfulUploadedScaffoldWorkLog.ScaffoldLabel, successfulUploadedScaffoldWorkLog.Day),
                });
            }
        }

        /// <summary>
        /// The label passes through the inspection service's FormatLabel before filling the
        /// caption's placeholder.
        /// </summary>
        private void AddSuccessfulSyncInspectionToSummary(string label)
        {
            _syncOperationInfoService.AddItem(new OperationStepInfo
            {
                Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_InspectionID{0}"), _inspectionService.FormatLabel(label)),
            });
        }

        /// <summary>
        /// Success items are appended in this order: LEMs, unlinked movements, inspections,
        /// requests, scaffold work logs. The LEM step is awaited first because it reads LEMs from
        /// the database.
        /// </summary>
        private async Task PrepareSummary()
        {
            _loggerManager.Start();
            
            await PrepareSummaryForSuccessfulUploadedLems();

            PrepareSummaryForSuccessfulUploadedNotLinkedMovements();

            PrepareSummaryForSuccessfulUploadedInspections();

            PrepareSummaryForSuccessfulUploadedRequests();

            PrepareSummaryForSuccessfulUploadedScaffoldWorkLog();
            _loggerManager.End("6749132");
        }

        /// <summary>
        /// Uses the server id in each accepted movement to look the movement up locally after the
        /// second download. Only movements that are not found produce an item, marked Success =
        /// false; found ones add nothing.
        /// </summary>
        private async Task CheckNotLinkedMovementsNewIds()
        {
            _loggerManager.Start();

            foreach (MovementSyncValidationResult successfullyUploadedNotLinkedMovement in _successfullyUploadedNotLinkedMovements)
            {
                MovementModel newMovement = await _movementDataService.Get(successfullyUploadedNotLinkedMovement.MovementId);

                if (newMovement == null)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_MovementID{0}"), successfullyUploadedNotLinkedMovement.MovementId),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_NewlyUploadedMovementHasNotBeenUpdatedInLocalDatabase"),
                        Success = false
                    });
                }
            }

            _loggerManager.End("0614459");
        }

        /// <summary>
        /// Posts the sync dates and applies the returned data to the local database. It returns the
        /// server's SyncDateTime, which callers save as the new sync point.
        /// </summary>
        private async Task<DateTime> DownloadNewData(SyncDatesDto syncDatesDto)
        {
            _loggerManager.Start();

            // Every post in this class uses PostWithoutCancellation. The shared token is checked
            // only through the explicit ThrowIfCancellationRequested calls between steps and
            // items.
            CommunicationDto<SyncDto> downloadResult = await _syncWebClient.PostWithoutCancellation<CommunicationDto<SyncDto>>(_consts.ApiEndpoints.GetSyncData, syncDatesDto);

            // A non-zero reset reason triggers an app reset before the downloaded data is applied;
            // the data is still written afterwards.
            if(downloadResult.MobileAppFactoryResetReason != 0)
            {
                await _appService.Reset(downloadResult.MobileAppFactoryResetReason);
            }
            
            await _dataDownloadService.UpdateDBWithDownloadedData(downloadResult.Data);

            // Progress reports DownloadFinished after the database update, on both the first and
            // the second download.
            WorkProgressChangedHandler?.Invoke(new SyncProgressInfo()
            {
                SyncStep = SyncStep.DownloadFinished
            });

            DateTime operationFinishDateTime = downloadResult.Data.SyncDateTime;

            _loggerManager.End("5411343");
            return operationFinishDateTime;
        }

        /// <summary>
        /// Loads all local LEM data in one SyncDto and builds one upload payload per LEM. Each
        /// payload carries the LEM, its ordered work packages, linked movements, piecework,
        /// signatures and non-zero worker hours. Harmed LEMs get an error item and are skipped.
        /// </summary>
        private async Task<SyncOperationResult<List<UploadLemDataDto>>> PrepareLemsToUpload()
        {
            _loggerManager.Start();

            SyncDto syncDto = await _lemManager.GetLocalLemsData();
            List<UploadLemDataDto> validatedLemsDataDtos = new List<UploadLemDataDto>();
            // Date is a string (GetLemLabelForSummaryItem parses it), so LEMs are processed in the
            // string comparer's order of that text.
            foreach (LemModel lemModel in syncDto.Lems.OrderBy(x => x.Date))
            {
                // The label is fetched before the harm check so that the error item for a harmed
                // LEM can name it.
                string lemLabel = await GetLemLabelForSummaryItem(lemModel.Id);

                HarmedResult result = await _dataInconsistencyCheckerService.IsLemHarmed(lemModel.Id);
                if (result.IsHarmed)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = lemLabel,
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_RelatedTimesheetDataInconsistency"),
                        Success = false
                    });
                    continue;
                }

                // Work packages are ordered by their status's Order, then by Completion. For
                // example, with status A at order 2 and B at order 1, packages p1(A, 50), p2(B,
                // 80) and p3(B, 20) come out as p3, p2, p1. A package whose status is missing gets
                // a null key, which sorts first.
                List<WorkPackageModel> workPackageModels = syncDto.WorkPackages.Where(x => x.LemId == lemModel.Id)
                    .OrderBy(x => syncDto.ScaffoldStatuses.FirstOrDefault(z => z.Id == x.ScaffoldStatusId)?.Order)
                    .ThenBy(x => x.Completion).ToList();

                List<UploadMovementDataDto> uploadMovementDataDtoList = GetUploadMovementDataDtoList(workPackageModels, syncDto);
                List<UploadPieceworkDataDto> uploadPieceworkDataDtoList = GetUploadPieceworkDataDtoList(workPackageModels, syncDto);
                // Signatures are read from signature storage by the local LEM id.
                List<byte[]> lemSignatureList = _lemSignatureStorageService.GetSignatureList(lemModel.Id);
                UploadLemDataDto uploadLemDataDto = new UploadLemDataDto
                {
                    Lem = lemModel,
                    WorkPackages = workPackageModels,
                    MovementDataDtoList = uploadMovementDataDtoList,
                    PieceworkDataDtoList = uploadPieceworkDataDtoList,
                    LemSignatureList = lemSignatureList
                };

                // Keeps rows belonging to one of this LEM's work packages whose three hour columns
                // sum above zero. A row with 0/0/0 is dropped, and a row with 8/0/0 is kept. The
                // filter is a deferred Where, so it runs whenever WorkerHours is enumerated.
                uploadLemDataDto.WorkerHours = syncDto.WorkerHours.Where(x => x.StandardHours + x.Overtime + x.DoubleTime > 0 &&
                    uploadLemDataDto.WorkPackages.Select(wp => wp.Id).ToList()
                    .Contains(x.WorkPackageId));

                // A LEM with no readiness result, or one not ready, is left out without any
                // summary item, while its payload was still built.
                LemReadyToSyncValidationResult validationResult = _lemReadyToSyncValidationData.GetResultByLemId(lemModel.Id);
                if (validationResult != null && validationResult.IsReadyToSync)
                {
                    validatedLemsDataDtos.Add(uploadLemDataDto);
                }
                _cancellationTokenSource.Token.ThrowIfCancellationRequested();
            }

            // The result wraps the possibly empty list of ready payloads together with the summary
            // items collected so far.
            SyncOperationResult<List<UploadLemDataDto>> result1 = new SyncOperationResult<List<UploadLemDataDto>>(validatedLemsDataDtos);
            result1.SyncSummaryItems = _syncOperationInfoService.GetItems();
            _loggerManager.End("1925831");
            return result1;
        }

        /// <summary>
        /// Collects the movements linked to any of the given work packages, oldest first by Date.
        /// Each movement is paired with its details row and the articles that reference that
        /// details row.
        /// </summary>
        private List<UploadMovementDataDto> GetUploadMovementDataDtoList(List<WorkPackageModel> workPackageModels, SyncDto syncDto)
        {
            List<UploadMovementDataDto> uploadMovementDataDtos = new List<UploadMovementDataDto>();
            foreach (MovementModel movementModel in syncDto.MovementList.Where(x => workPackageModels.Any(y => y.Id == x.WorkPackageId))
                .OrderBy(x => x.Date).ToList())
            {
                // Every linked movement must have a details row; First throws
                // InvalidOperationException when none matches.
                MovementDetailsModel movementDetailsModel = syncDto.MovementDetailList.First(x => x.MovementId == movementModel.Id);
                List<ArticlesOfMovementModel> articlesOfMovementList = syncDto.ArticlesOfMovementList.Where(x => x.MovementDetailsId == movementDetailsModel.Id).ToList();
                UploadMovementDataDto uploadMovementDataDto = new UploadMovementDataDto
                {
                    MovementModel = movementModel,
                    MovementDetails = movementDetailsModel,
                    ArticlesOfMovementList = articlesOfMovementList
                };
                uploadMovementDataDtos.Add(uploadMovementDataDto);
            }

            return uploadMovementDataDtos;
        }

        private List<UploadPieceworkDataDto> GetUploadPieceworkDataDtoList(List<WorkPackageModel> workPackageModels, SyncDto syncDto)
        {
            List<UploadPieceworkDataDto> uploadPieceworkDataDtos = new List<UploadPieceworkDataDto>();
            // Piecework packages are matched to the LEM's work packages by WorkPackageId; their
            // details stay a deferred query over the SyncDto list.
            foreach (PieceworkWorkPackageModel pieceworkWorkPackageModel
                in syncDto.PieceworkWorkPackageList.Where(x => workPackageModels.Any(y => y.Id == x.WorkPackageId)))
            {
                IEnumerable<PieceworkWorkPackageDetailsModel> pieceworkWorkPackageDetailModels = syncDto.PieceworkWorkPackageDetailsList
                    .Where(x => x.PieceworkWorkPackageId == pieceworkWorkPackageModel.Id);

                // Each piecework package's signature is read from storage by the local piecework
                // package id.
                byte[] pieceworkWorkPackageSignature = _pieceworkSignatureStorageService.GetSignature(pieceworkWorkPackageModel.Id);

                uploadPieceworkDataDtos.Add(new UploadPieceworkDataDto
                {
                    PieceworkWorkPackageModel = pieceworkWorkPackageModel,
                    PieceworkWorkPackageDetailsModelList = pieceworkWorkPackageDetailModels,
                    PieceworkWorkPackageSignature = pieceworkWorkPackageSignature
                });
            }

            return uploadPieceworkDataDtos;
        }

        /// <summary>
        /// Calls the connection-check endpoint through Get, the only non-post server call in this
        /// class, and returns the Data flag from the response.
        /// </summary>
        private async Task<bool> IsServerConnectionAvailable()
        {
            _loggerManager.Start();

            CommunicationDto<bool> result = await _syncWebClient.Get<CommunicationDto<bool>>(_consts.ApiEndpoints.IsServerConnectionAvailable);

            _loggerManager.End("2595011");
            return result.Data;
        }

        /// <summary>
        /// Uploads each prepared LEM in turn. A transport failure or a server-side rejection adds
        /// an error item and leaves the LEM local. An accepted LEM has its signature, image and
        /// piecework ids remapped to the server's. Then the local LEM, movements and piecework are
        /// deleted, and it is recorded as uploaded.
        /// </summary>
        private async Task SyncLemsData(List<UploadLemDataDto> uploadLemDataDtos)
        {
            _loggerManager.Start();

            WorkProgressChangedHandler?.Invoke(new SyncProgressInfo()
            {
                SyncStep = SyncStep.Uploading
            });

            // Reset on each run, so LEMs from an earlier SyncAsync call are not checked or
            // summarized again.
            _successfullyUploadedLems = new List<UploadLemResultDto>();
            int counter = 0;
            foreach (UploadLemDataDto lemDataDto in uploadLemDataDtos)
            {
                // ItemNumber is 1-based: three LEMs report 1/3, 2/3, 3/3. The counter advances
                // even for LEMs that fail.
                WorkProgressChangedHandler?.Invoke(new SyncProgressInfo()
                {
                    SyncStep = SyncStep.LemUploadPending,
                    ItemsTotal = uploadLemDataDtos.Count,
                    ItemNumber = ++counter
                });

                string lemLabel = await GetLemLabelForSummaryItem(lemDataDto.Lem.Id);

                // The post's outcome is wrapped in an OperationResult; Success false means no
                // usable server response, and the loop moves on to the next LEM.
                OperationResult<CommunicationDto<UploadLemResultDto>> webOperationResult = await _continuationHelper.ContinueOnErrorAsync(async () =>
                {
                    return await _syncWebClient.PostWithoutCancellation<CommunicationDto<UploadLemResultDto>>(_consts.ApiEndpoints.UploadLemData, lemDataDto);
                });

                if (!webOperationResult.Success)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = lemLabel,
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_UploadErrorMobileApplicationConnectionRelatedProblem"),
                        Success = false
                    });
                    continue;
                }

                UploadLemResultDto uploadLemResultDto = webOperationResult.Value.Data;
                // A rejected LEM's item gathers the server's work-package and movement validation
                // results; either list may be null and is then skipped.
                if (!uploadLemResultDto.IsValid)
                {
                    OperationStepInfo invalidLemStepInfo = new OperationStepInfo
                    {
                        Label = lemLabel,
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_TimesheetContainsInvalidWorkPackages"),
                        Success = false
                    };
                    invalidLemStepInfo.ValidationResultList = new List<ISyncValidationResult>();
                    if (uploadLemResultDto.WorkPackagesValidationResults != null)
                    {
                        invalidLemStepInfo.ValidationResultList.AddRange(uploadLemResultDto.WorkPackagesValidationResults);
                    }
                    if (uploadLemResultDto.MovementValidationResult != null)
                    {
                        invalidLemStepInfo.ValidationResultList.AddRange(uploadLemResultDto.MovementValidationResult);
                    }
                    _syncOperationInfoService.AddItem(invalidLemStepInfo);
                    continue;
                }

                // Signature info is moved from the local LEM id to the server LemId before the
                // local LEM is deleted.
                _lemSignatureStorageService.UpdateLemIdInSignatureInfos(lemDataDto.Lem.Id, uploadLemResultDto.LemId);
                ChangeWorkPackageIdsInImageInfo(uploadLemResultDto);
                await RemoveUploadedLem(lemDataDto.Lem.Id, lemLabel);
                // The server's dictionaries map each local id to its new id; both removals index
                // them by local id.
                await RemoveUploadedMovements(lemDataDto.MovementDataDtoList, uploadLemResultDto.MovementIdsDictionary);
                await RemoveUploadedPiecework(lemDataDto.PieceworkDataDtoList, uploadLemResultDto.PieceworkWorkPackageIdsDictionary);

                _successfullyUploadedLems.Add(uploadLemResultDto);

                // Cancellation is checked only after an accepted LEM has been fully processed; the
                // rejection paths continue without this check.
                _cancellationTokenSource.Token.ThrowIfCancellationRequested();
            }

            _loggerManager.End("4455562");
        }

        /// <summary>
        /// Deletes the accepted LEM locally. If the delete reports failure, an error item warns
        /// that the timesheet may end up entered twice, since the server copy arrives on the next
        /// download.
        /// </summary>
        private async Task RemoveUploadedLem(string id, string lemLabel)
        {
            _loggerManager.Start();

            bool isSuccess = await _lemManager.Delete(id, false);
            if (!isSuccess)
            {
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = lemLabel,
                    ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_TimesheetDatabaseCleanupFailedDoubleTimesheetEntryPossible"),
                    Success = false
                });
            }

            _loggerManager.End("6254825");
        }

        /// <summary>
        /// Deletes each linked movement by its local id, using the dictionary only to label a
        /// failed delete with the server id. The indexer throws KeyNotFoundException when a local
        /// id has no entry.
        /// </summary>
        private async Task RemoveUploadedMovements(IEnumerable<UploadMovementDataDto> movementDataDtoList, Dictionary<string, string> movementIdsDictionary)
        {
            _loggerManager.Start();

            foreach (UploadMovementDataDto item in movementDataDtoList)
            {
                string movementId = item.MovementModel.Id;
                await RemoveUploadedMovement(movementId, movementIdsDictionary[movementId]);
            }

            _loggerManager.End("6056649");
        }

        /// <summary>
        /// A failed local delete is labelled with the new server id, the id the user will see after
        /// the next download.
        /// </summary>
        private async Task RemoveUploadedMovement(string movementId, string newMovementId)
        {
            _loggerManager.Start();

            bool isSuccess = await _movementDataService.Delete(movementId, false);
            if (!isSuccess)
            {
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_Movement{0}"), newMovementId),
                    ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_MovementDatabaseCleanupFailedDoubleMovementPossible"),
                    Success = false
                });
            }


            _loggerManager.End("6780167");
        }

        /// <summary>
        /// Works like RemoveUploadedMovements for piecework packages, with the same
        /// KeyNotFoundException when an id is missing from the dictionary.
        /// </summary>
        private async Task RemoveUploadedPiecework(IEnumerable<UploadPieceworkDataDto> pieceworkDataDtoList, Dictionary<string, string> pieceworkWorkPackageIdsDictionary)
        {
            _loggerManager.Start();

            foreach (UploadPieceworkDataDto item in pieceworkDataDtoList)
            {
                string pieceworkWorkPackageId = item.PieceworkWorkPackageModel.Id;
                await RemoveUploadedPieceworkWorkPackage(pieceworkWorkPackageId, pieceworkWorkPackageIdsDictionary[pieceworkWorkPackageId]);
            }

            _loggerManager.End("5732812");
        }

        /// <summary>
        /// A failed delete is labelled with the server's new piecework package id.
        /// </summary>
        private async Task RemoveUploadedPieceworkWorkPackage(string pieceworkWorkPackageId, string newPieceworkWorkPackageId)
        {
            _loggerManager.Start();

            bool isSuccess = await _pieceworkDataService.DeletePieceworkWorkPackage(pieceworkWorkPackageId);
            if (!isSuccess)
            {
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_Piecework{0}"), newPieceworkWorkPackageId),
                    ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_PieceworkDatabaseCleanupFailedDoublePieceworkPossible"),
                    Success = false
                });
            }

            _loggerManager.End("6240570");
        }

        /// <summary>
        /// Looks each accepted LEM up by the server's LemId after the second download; only LEMs
        /// missing locally produce an error item.
        /// </summary>
        private async Task CheckLemsNewIds()
        {
            _loggerManager.Start();

            foreach (UploadLemResultDto downloadedLemDataDto in _successfullyUploadedLems)
            {
                LemModel newLem = await _lemManager.Get(downloadedLemDataDto.LemId);
                if (newLem == null)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_TimesheetID{0}"), downloadedLemDataDto.LemId),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_NewlyUploadedLEMHasNotBeenUpdatedInLocalDatabase"),
                        Success = false
                    });
                }
            }

            _loggerManager.End("6428936");
        }

        /// <summary>
        /// Produces "team label + short date" for a LEM. If the LEM is not stored locally, it
        /// returns a caption naming the id instead, and if its team is not found, another caption
        /// naming the id. Both fallbacks end the method early with their own log tag.
        /// </summary>
        private async Task<string> GetLemLabelForSummaryItem(string lemId)
        {
            _loggerManager.Start();

            LemModel lemModel = await _lemManager.Get(lemId);
            if (lemModel == null)
            {
                _loggerManager.End("8053120");
                return string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_NoTimesheetDataForTimesheetID{0}"), lemId);
            }
            TeamModel teamModel = await _personManager.GetTeam(lemModel.TeamId);
            if (teamModel == null)
            {
                _loggerManager.End("7229650");
                return string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_NoTeamDataForTimesheetID{0}"), lemId);
            }
            // DateTime.Parse uses the current culture and throws FormatException for text it
            // cannot read.
            DateTime lemDate = DateTime.Parse(lemModel.Date);
            // The date part uses the current culture's short date pattern, so the same LEM labels
            // differently under different cultures.
            string lemLabel = $"{teamModel.Label} {lemDate.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern)}";
            _loggerManager.End("7778490");
            return lemLabel;
        }

        /// <summary>
        /// Remaps stored image info and piecework signature info from local ids to the server's ids
        /// for an accepted LEM. If the work-package map contains an empty key, or a null or empty
        /// value, it marks the result invalid and adds an error item. It logs the whole result as
        /// JSON and remaps nothing.
        /// </summary>
        private void ChangeWorkPackageIdsInImageInfo(UploadLemResultDto uploadedLemResultDto)
        {
            if (uploadedLemResultDto.WorkPackageIdsDictionary.ContainsKey("") ||
                uploadedLemResultDto.WorkPackageIdsDictionary.ContainsValue(null) ||
                uploadedLemResultDto.WorkPackageIdsDictionary.ContainsValue(""))
            {
                uploadedLemResultDto.IsValid = false;
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_TimesheetID{0}"), uploadedLemResultDto.LemId),
                    ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_TimesheetIsFaultedWorkPackageDataInconsistency"),
                    Success = false
                });
                _loggerManager.Error("ChangeWorkPackageIdsInImageInfo unsuccessful, UploadLemResultDto: " + JsonConvert.SerializeObject(uploadedLemResultDto) + " ");
                return;
            }

            // Image infos take the work-package map, while piecework signatures take the separate
            // piecework-package map from the same result.
            _imageStorageService.UpdateWorkPackageIdsInImageInfos(uploadedLemResultDto.WorkPackageIdsDictionary);
            _pieceworkSignatureStorageService.UpdateIdInSignatureInfos(uploadedLemResultDto.PieceworkWorkPackageIdsDictionary);

        }
        
        /// <summary>
        /// After an inspection is accepted, moves its signature info and scaffold gallery image
        /// info from the mobile id to the server's InspectionTaskId. It does nothing while the
        /// inspection list has not been created. An empty server id marks the result invalid and
        /// adds an error item instead.
        /// </summary>
        private void ChangeInspectionIdInInfoFiles(InspectionSyncValidationResult uploadedInspection, string scaffoldId)
        {
            _loggerManager.Start();

            if (_successfullyUploadedInspections == null)
            {
                _loggerManager.Debug("_successfullyUploadedInspections == null");
                return;
            }
            if (string.IsNullOrEmpty(uploadedInspection.InspectionTaskId))
            {
                uploadedInspection.IsValid = false;
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_TimesheetID{0}"), uploadedInspection.InspectionTaskId),
                    ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_TimesheetIsFaultedWorkPackageDataInconsistency"),
                    Success = false
                });
                _loggerManager.Debug("string.IsNullOrEmpty(uploadedInspection.InspectionTaskId)");
                return;
            }

            // IsAnySignatureExist is set by UploadInspections from the local signature list, so
            // signature info is touched only when signatures were sent.
            if (uploadedInspection.IsAnySignatureExist)
            {
                _inspectionSignatureStorageService.UpdateInspectionIdInSignatureInfos(uploadedInspection);
            }

            // Inspection images are found in the gallery folder of the inspection's scaffold, so
            // the scaffold id must be that of the uploaded inspection.
            _imageStorageService.UpdateIdsInImageInfo(
                ImageType.InspectionImage,
                _imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage, scaffoldId),
                uploadedInspection.MobileInspectionTaskId,
                uploadedInspection.InspectionTaskId);

            _loggerManager.End("8779399");
        }

        /// <summary>
        /// After a request is accepted, marks its signatures uploaded and moves signature and
        /// request-form image info to the server's RequestId. The guards match the inspection
        /// variant: no list yet means no change, and an empty server id marks the result invalid
        /// with an error item.
        /// </summary>
        private void ChangeRequestIdInInfoFiles(RequestSyncValidationResult uploadedRequest)
        {
            _loggerManager.Start();

            if (_successfullyUploadedRequests == null)
            {
                _loggerManager.Debug("_successfullyUploadedRequests == null");
                return;
            }
            if (string.IsNullOrEmpty(uploadedRequest.RequestId))
            {
                uploadedRequest.IsValid = false;
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_RequestID{0}"), uploadedRequest.RequestId),
                    ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_RequestDataInconsistency"),
                    Success = false
                });
                _loggerManager.Debug("string.IsNullOrEmpty(uploadedRequest.RequestId)");
                return;
            }

            if (uploadedRequest.IsAnySignatureExist)
            {
                // Signatures are marked uploaded before their infos are re-keyed to the server id.
                _requestSignatureStorageService.MarkSignaturesAsUploaded(uploadedRequest);
                _requestSignatureStorageService.UpdateRequestIdInSignatureInfos(uploadedRequest);
            }

            // Request-form images share one folder, so a null scaffold id is passed when building
            // the path.
            _imageStorageService.UpdateIdsInImageInfo(
                ImageType.RequestFormImage,
                _imageStorageHelper.GetPath(ImageStorageFolder.RequestFormImage, null),
                uploadedRequest.MobileRequestId,
                uploadedRequest.RequestId);

            _loggerManager.End("1585679");
        }

        #region Not linked movements
        /// <summary>
        /// Uploads each local movement that is not linked to a LEM. Harmed movements, transport
        /// failures and server rejections add error items and stay local. Accepted ones get image
        /// info remapped, are deleted locally and are recorded for the later checks and summary.
        /// </summary>
        private async Task UploadNotLinkedMovements()
        {
            _loggerManager.Start();

            _successfullyUploadedNotLinkedMovements = new List<MovementSyncValidationResult>();
            List<MovementModel> movementList = await _movementDataService.GetAllNotLinked();

            int counter = 0;

            foreach (MovementModel movement in movementList)
            {
                WorkProgressChangedHandler?.Invoke(new SyncProgressInfo()
                {
                    SyncStep = SyncStep.NotLinkedMovementUploadPending,
                    ItemsTotal = movementList.Count,
                    ItemNumber = ++counter
                });

                // The harm check runs before details and articles are loaded, so a harmed movement
                // costs no further reads.
                HarmedResult result = await _dataInconsistencyCheckerService.IsMovementHarmed(movement.Id);
                if (result.IsHarmed)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = GetMovementLabelForSummaryItem(movement),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_MovementIsHarmed"),
                        Success = false
                    });
                    continue;
                }


                // Unlike LEM movements, which come from the preloaded SyncDto, details and
                // articles are read per movement here.
                MovementDetailsModel movementDetailsModel = await _movementDataService.GetMovementDetails(movement.Id);

                List<ArticlesOfMovementModel> articlesOfMovementList = await _articlesOfMovementDataService.GetAll(movement.Id);

                UploadMovementDataDto uploadMovementData = new UploadMovementDataDto
                {
                    MovementModel = movement,
                    MovementDetails = movementDetailsModel,
                    ArticlesOfMovementList = articlesOfMovementList
                };

                OperationResult<CommunicationDto<MovementSyncValidationResult>> webOperationResult = await _continuationHelper.ContinueOnErrorAsync(async () =>
                {
                    return await _syncWebClient.PostWithoutCancellation<CommunicationDto<MovementSyncValidationResult>>(_consts.ApiEndpoints.UploadMovementData, uploadMovementData);
                });

                if (!webOperationResult.Success)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = GetMovementLabelForSummaryItem(movement),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_UploadErrorMobileApplicationConnectionRelatedProblem"),
                        Success = false
                    });
                    continue;
                }

                MovementSyncValidationResult movementValidationResult = webOperationResult.Value.Data;
                // Two server error codes get their own captions; any other code, including an
                // unset one, gets the invalid-articles caption. Every rejection carries the server
                // result.
                if (!movementValidationResult.IsValid)
                {
                    switch (movementValidationResult.ErrorCode)
                    {
                        case SyncMovementErrorCode.NotMarkedAsTransferred:
                            _syncOperationInfoService.AddItem(new OperationStepInfo
                            {
                                Label = GetMovementLabelForSummaryItem(movement),
                                ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_MovementNotMarkedAsTransferred"),
                                ValidationResultList = new List<ISyncValidationResult> { movementValidationResult },
                                Success = false
                            });
                            break;
                        case SyncMovementErrorCode.DeliveryNumberIsNotUnique:
                            _syncOperationInfoService.AddItem(new OperationStepInfo
                            {
                                Label = GetMovementLabelForSummaryItem(movement),
                                ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_DeliveryNumberIsNotUnique"),
                                ValidationResultList = new List<ISyncValidationResult> { movementValidationResult },
                                Success = false
                            });
                            break;
                        default:
                            _syncOperationInfoService.AddItem(new OperationStepInfo
                            {
                                Label = GetMovementLabelForSummaryItem(movement),
                                ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_MovementContainsInvalidArticles"),
                                ValidationResultList = new List<ISyncValidationResult> { movementValidationResult },
                                Success = false
                            });
                            break;
                    }
                    continue;
                }

                // Image info is remapped while the local id is still known, before the local
                // movement is deleted.
                ChangeMovementIdInInfoFiles(movementValidationResult, uploadMovementData.MovementModel.Id);
                await RemoveUploadedMovement(uploadMovementData.MovementModel.Id, movementValidationResult.MovementId);

                _successfullyUploadedNotLinkedMovements.Add(movementValidationResult);

                // Cancellation is checked only after an accepted movement; skipped movements
                // continue without it.
                _cancellationTokenSource.Token.ThrowIfCancellationRequested();
            }

            _loggerManager.End("0461103");
        }

        /// <summary>
        /// Moves movement image info from the local id to the server's MovementId. It does nothing
        /// before the list exists and flags the result invalid with an error item when the server
        /// id is empty.
        /// </summary>
        private void ChangeMovementIdInInfoFiles(MovementSyncValidationResult uploadedMovement, string mobileMovementId)
        {
            _loggerManager.Start();

            if (_successfullyUploadedNotLinkedMovements == null)
            {
                _loggerManager.Debug("_successfullyUploadedNotLinkedMovements == null");
                return;
            }

            if (string.IsNullOrEmpty(uploadedMovement.MovementId))
            {
                uploadedMovement.IsValid = false;
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_MovementID{0}"), uploadedMovement.MovementId),
                    ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_MovementDataInconsistency"),
                    Success = false
                });
                _loggerManager.Debug("string.IsNullOrEmpty(uploadedRequest.RequestId)");
                return;
            }


            _imageStorageService.UpdateIdsInImageInfo(
                ImageType.MovementImage,
                _imageStorageHelper.GetPath(ImageStorageFolder.MovementImage, null),
                mobileMovementId,
                uploadedMovement.MovementId);

            _loggerManager.End("2815790");
        }

        /// <summary>
        /// Builds "short date: source - destination" for a movement, choosing the source and
        /// destination fields by movement type. A missing yard or supplier shows as "??", a missing
        /// scaffold as empty text, and an unknown type yields an empty label. For example, a
        /// transfer between yards North and South gives "&lt;date&gt;: North - South".
        /// </summary>
        private string GetMovementLabelForSummaryItem(MovementModel movement)
        {
            _loggerManager.Start();

            string movementLabel = string.Empty;
            if (movement.MovementTypeId == _consts.MovementType.DELIVERY)
            {
                movementLabel = $"{_uiCultureFormatHelper.GetShortDateWithCultureFormat(movement.Date)}: {_data.YardModels.FirstOrDefault(x => x.Id == movement.YardFromId)?.Label ?? "??"} - {_data.ScaffoldModels.FirstOrDefault(x => x.Id == movement.ScaffoldToId)?.Label ?? string.Empty}";
            }
            else if (movement.MovementTypeId == _consts.MovementType.RETURN)
            {
                // For returns, the destination yard is shown first and the source scaffold second,
                // the reverse of the movement's direction.
                movementLabel = $"{_uiCultureFormatHelper.GetShortDateWithCultureFormat(movement.Date)}: {_data.YardModels.FirstOrDefault(x => x.Id == movement.YardToId)?.Label ?? "??"} - {_data.ScaffoldModels.FirstOrDefault(x => x.Id == movement.ScaffoldFromId)?.Label ?? string.Empty}";
            }
            else if (movement.MovementTypeId == _consts.MovementType.TRANSFER)
            {
                movementLabel = $"{_uiCultureFormatHelper.GetShortDateWithCultureFormat(movement.Date)}: {_data.YardModels.FirstOrDefault(x => x.Id == movement.YardFromId)?.Label ?? "??"} - {_data.YardModels.FirstOrDefault(x => x.Id == movement.YardToId)?.Label ?? "??"}";
            }
            else if (movement.MovementTypeId == _consts.MovementType.INFLOW)
            {
                movementLabel = $"{_uiCultureFormatHelper.GetShortDateWithCultureFormat(movement.Date)}: {_data.SupplierModels.FirstOrDefault(x => x.Id == movement.SupplierFromId)?.Label ?? "??"} - {_data.YardModels.FirstOrDefault(x => x.Id == movement.YardToId)?.Label ?? "??"}";
            }
            else if (movement.MovementTypeId == _consts.MovementType.OUTFLOW)
            {
                movementLabel = $"{_uiCultureFormatHelper.GetShortDateWithCultureFormat(movement.Date)}: {_data.YardModels.FirstOrDefault(x => x.Id == movement.YardFromId)?.Label ?? "??"} - {_data.SupplierModels.FirstOrDefault(x => x.Id == movement.SupplierToId)?.Label ?? "??"}";
            }

            _loggerManager.End("8823379");
            return movementLabel;
        }
        #endregion

        #region Inspections
        /// <summary>
        /// Uploads each inspection awaiting upload with its criteria and signatures. Harmed ones,
        /// transport failures and rejections add error items and stay local. Accepted ones are
        /// remapped, deleted locally and recorded, along with whether they should come back on the
        /// second download.
        /// </summary>
        private async Task UploadInspections()
        {
            _loggerManager.Start();

            _successfullyUploadedInspections = new List<InspectionSyncValidationResult>();
            List<InspectionTaskModel> inspectionList = await _inspectionDataService.GetAllToUpload();

            int counter = 0;

            foreach (InspectionTaskModel inspection in inspectionList)
            {
                WorkProgressChangedHandler?.Invoke(new SyncProgressInfo()
                {
                    SyncStep = SyncStep.InspectionUploadPending,
                    ItemsTotal = inspectionList.Count,
                    ItemNumber = ++counter
                });

                // Harmed inspections are labelled from the planned date and the scaffold data
                // service, not from the actual date used by the other errors.
                HarmedResult result = await _dataInconsistencyCheckerService.IsInspectionHarmed(inspection.Id);
                if (result.IsHarmed)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = await GetHarmedInspectionLabelForSummaryItem(inspection),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_InspectionIsHarmed"),
                        Success = false
                    });
                    continue;
                }

                List<InspectionTaskCriteriaModel> criteriaModelList = await _inspectionDataService.GetCriteriaList(inspection);
                List<byte[]> inspectionSignatureList = _inspectionSignatureStorageService.GetSignatureList(inspection.Id);

                UploadInspectionDataDto uploadInspectionData = new UploadInspectionDataDto
                {
                    InspectionTaskModel = inspection,
                    CriteriaModelList = criteriaModelList,
                    InspectionSignatureList = inspectionSignatureList
                };

                OperationResult<CommunicationDto<InspectionSyncValidationResult>> webOperationResult = await _continuationHelper.ContinueOnErrorAsync(async () =>
                {
                    return await _syncWebClient.PostWithoutCancellation<CommunicationDto<InspectionSyncValidationResult>>(_consts.ApiEndpoints.UploadInspectionData, uploadInspectionData);
                });

                if (!webOperationResult.Success)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = GetInspectionLabelForSummaryItem(inspection),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_UploadErrorMobileApplicationConnectionRelatedProblem"),
                        Success = false
                    });
                    continue;
                }

                InspectionSyncValidationResult inspectionValidationResult = webOperationResult.Value.Data;

                // These fields are filled locally after the response and before the validity
                // check, so the invalid item also carries them. ChangeInspectionIdInInfoFiles and
                // CheckInspectionsNewIds read them later.
                inspectionValidationResult.MobileInspectionTaskId = inspection.Id;
                inspectionValidationResult.ShouldBeDownloaded = await GetInspectionShouldBeDownloaded(inspection);
                inspectionValidationResult.IsAnySignatureExist = inspectionSignatureList.Any();

                if (!inspectionValidationResult.IsValid)
                {

                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = GetInspectionLabelForSummaryItem(inspection),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_InspectionIsNotValid"),
                        ValidationResultList = new List<ISyncValidationResult> {inspectionValidationResult},
                        Success = false
                    });
                    continue;
                }


                // The scaffold id is passed so the image remap finds the gallery folder for this
                // inspection.
                ChangeInspectionIdInInfoFiles(inspectionValidationResult, inspection.ScaffoldId);
                await RemoveUploadedInspection(uploadInspectionData.InspectionTaskModel.Id, inspectionValidationResult.InspectionTaskId);

                _successfullyUploadedInspections.Add(inspectionValidationResult);

                _cancellationTokenSource.Token.ThrowIfCancellationRequested();
            }

            _loggerManager.End("6107098");
        }
        #endregion

        #region Requests
        /// <summary>
        /// Uploads each request awaiting upload with equipment, jobsite conditions and signatures.
        /// Requests failing local validation are invalidated in the local store and skipped before
        /// any harm check or post. The other error paths add items and keep the request. Accepted
        /// ones are remapped, deleted locally and recorded.
        /// </summary>
        private async Task UploadRequests()
        {
            _loggerManager.Start();

            _successfullyUploadedRequests = new List<RequestSyncValidationResult>();
            List<RequestModel> requestListToUpload = await _requestDataService.GetAllToUpload();

            int counter = 0;

            foreach (RequestModel requestToUpload in requestListToUpload)
            {
                WorkProgressChangedHandler?.Invoke(new SyncProgressInfo()
                {
                    SyncStep = SyncStep.RequestUploadPending,
                    ItemsTotal = requestListToUpload.Count,
                    ItemNumber = ++counter
                });

                // Local validation runs first; any error at all invalidates the request locally,
                // so it is no longer offered for upload in this state.
                List<RequestError> validationResults = _requestService.Validate(requestToUpload);
                if (validationResults.Count > 0)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = GetRequestLabelForSummaryItem(requestToUpload),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_RequestIsNotValid"),
                        Success = false
                    });
                    await _requestDataService.Invalidate(requestToUpload.Id);
                    continue;
                }

                HarmedResult result = await _dataInconsistencyCheckerService.IsRequestHarmed(requestToUpload.Id);
                if (result.IsHarmed)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = GetRequestLabelForSummaryItem(requestToUpload),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_RequestIsHarmed"),
                        Success = false
                    });
                    continue;
                }

                List<RequestEquipmentModel> requestEquipmentModelList = await _requestDataService.GetRequestEquipmentModelList(requestToUpload.Id);
                List<RequestJobsiteAdditionalConditionModel> requestJobsiteAdditionalConditionModelList = await _requestDataService.GetJobsiteAdditionalConditionModelList(requestToUpload.Id);
                List<UploadRequestSignatureFileDto> requestSignatureList = _requestSignatureStorageService.GetSignatureList(requestToUpload.Id);

                UploadRequestDataDto uploadRequestData = new UploadRequestDataDto
                {
                    RequestModel = requestToUpload,
                    EquipmentModelList = requestEquipmentModelList,
                    JobsiteAdditionalConditionModelList = requestJobsiteAdditionalConditionModelList,
                    RequestSignatureList = requestSignatureList
                };

                OperationResult<CommunicationDto<RequestSyncValidationResult>> webOperationResult = await _continuationHelper.ContinueOnErrorAsync(async () =>
                {
                    return await _syncWebClient.PostWithoutCancellation<CommunicationDto<RequestSyncValidationResult>>(_consts.ApiEndpoints.UploadRequestData, uploadRequestData);
                });

                if (!webOperationResult.Success)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = GetRequestLabelForSummaryItem(requestToUpload),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_UploadErrorMobileApplicationConnectionRelatedProblem"),
                        Success = false
                    });
                    continue;
                }

                RequestSyncValidationResult requestValidationResult = webOperationResult.Value.Data;

                // The mobile id and signature flag are set locally for ChangeRequestIdInInfoFiles,
                // which re-keys files from MobileRequestId to RequestId.
                requestValidationResult.MobileRequestId = requestToUpload.Id;
                requestValidationResult.IsAnySignatureExist = requestSignatureList.Any();

                if (!requestValidationResult.IsValid)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = GetRequestLabelForSummaryItem(requestToUpload),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_RequestIsNotValid"),
                        ValidationResultList = new List<ISyncValidationResult>{requestValidationResult},
                        Success = false
                    });
                    continue;
                }

                ChangeRequestIdInInfoFiles(requestValidationResult);
                await RemoveUploadedRequest(uploadRequestData.RequestModel.Id, requestValidationResult.RequestId);

                _successfullyUploadedRequests.Add(requestValidationResult);

                _cancellationTokenSource.Token.ThrowIfCancellationRequested();
            }

            _loggerManager.End("2730122");
        }
        #endregion

        /// <summary>
        /// Decides whether an uploaded inspection is expected back on the second download. That
        /// needs two things: the inspection is unassigned or assigned to the current user, and its
        /// planned date lies inside the window. The window runs from midnight a retention period
        /// ago to the present time plus the upcoming-days setting.
        /// </summary>
        private async Task<bool> GetInspectionShouldBeDownloaded(InspectionTaskModel inspection)
        {
            _loggerManager.Start();

#pragma warning disable IDE0008

            int inspectionTaskInDaysValue = _dataRetention.GetAppSettingSyncUpcomingInspectionTaskInDaysOrDefault();
            // The upper bound keeps the current time of day. With 14 upcoming days, an inspection
            // planned 20 days ahead is too late and yields false.
            var dateTimeLimit = DateTime.Now.AddDays(inspectionTaskInDaysValue);
            // A null planned date converts to DateTime.MinValue, which always falls before the
            // lower bound and so yields false.
            DateTime plannedInspectionDate = Convert.ToDateTime(inspection.PlannedInspectionDate);
            bool plannedDateToLate = plannedInspectionDate > dateTimeLimit;

            int neverUploadedCompletedInspectionTaskInDaysValue = await _dataRetention.GetAppSettingSyncDataRetentionPeriodInDaysOrDefault();
            // The lower bound is truncated to midnight. With 30 retention days, any inspection
            // planned before the start of the day 30 days ago is too early.
            var dateTimeBackTime = DateTime.Now.AddDays(neverUploadedCompletedInspectionTaskInDaysValue * -1).Date;
            DateTime plannedInspectionDateLimit = dateTimeBackTime;
            bool plannedDateToEarly = plannedInspectionDate < plannedInspectionDateLimit;
#pragma warning restore IDE0008

            bool result;

            // With no current user, only an unassigned inspection passes the assignment test.
            if ((inspection.InspectorId == null || inspection.InspectorId == _userManager.CurrentUser?.PersonId)
                && !plannedDateToLate && !plannedDateToEarly)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            _loggerManager.End("4237537");
            return result;

        }

        /// <summary>
        /// Deletes the accepted inspection locally by its mobile id; a failed delete is labelled
        /// with the server id and warns of a possible duplicate.
        /// </summary>
        private async Task RemoveUploadedInspection(string inspectionTaskId, string newInspectionTaskId)
        {
            _loggerManager.Start();

            bool isSuccess = await _inspectionDataService.Delete(inspectionTaskId, false, false);
            if (!isSuccess)
            {
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_InspectionID{0}"), newInspectionTaskId),
                    ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_InspectionDatabaseCleanupFailedDoubleInspectionPossible"),
                    Success = false
                });
            }

            _loggerManager.End("7526344");
        }

        /// <summary>
        /// Removes the accepted request locally by its mobile id; a failed removal is labelled with
        /// the server id and warns of a possible duplicate.
        /// </summary>
        private async Task RemoveUploadedRequest(string requestId, string newRequestId)
        {
            _loggerManager.Start();

            bool isSuccess = await _requestDataService.Remove(requestId, false);
            if (!isSuccess)
            {
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_RequestID{0}"), newRequestId),
                    ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_DatabaseCleanupFailedDoubleRequestPossible"),
                    Success = false
                });
            }

            _loggerManager.End("7909524");
        }

        /// <summary>
        /// Uses the actual inspection date; a missing scaffold leaves the part after ": " empty.
        /// </summary>
        private string GetInspectionLabelForSummaryItem(InspectionTaskModel inspection)
            => _uiCultureFormatHelper.GetShortDateWithCultureFormat(inspection.ActualInspectionDate) + ": " + _data.ScaffoldModels.FirstOrDefault(x => x.Id == inspection.ScaffoldId)?.Label;

        /// <summary>
        /// Labels an inspection by its planned date and scaffold, reading the scaffold from the
        /// data service rather than the in-memory container.
        /// </summary>
        private async Task<string> GetHarmedInspectionLabelForSummaryItem(InspectionTaskModel inspection)
        {
            _loggerManager.Start();
            ScaffoldModel scaffoldModel = await _scaffoldDataService.Get(inspection.ScaffoldId);
            // If the scaffold is not stored locally, the scaffold part of the label stays empty.
            string label = $"{_translationService.GetText("group:Mobile_Main;key:InspectionTaskPage_PlannedDate")}: {_uiCultureFormatHelper.GetShortDateWithCultureFormat(inspection.PlannedInspectionDate)} - {_translationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Scaffold")}: {scaffoldModel?.Label}";
            _loggerManager.End("5418974");
            return label;
        }

        private string GetRequestLabelForSummaryItem(RequestModel request)
        {
            string projectLabel = _appDataContainerService.GetProject(request.ProjectId)?.Label;
            string areaLabel = _appDataContainerService.GetArea(request.AreaId)?.Label;
            string scaffoldLabel = _appDataContainerService.GetScaffold(request.ScaffoldId)?.Label;
            string statusLabel = _requestService.GetStatusTranslation(request.RequestStatusId);

            string label = string.Empty;
            // The local function appends to the enclosing label variable, so the order of the
            // calls below fixes the order of the parts.
            void addToLabel(string labelPart, string translationKey)
            {
                if (!string.IsNullOrEmpty(labelPart))
                {
                    if (!string.IsNullOrEmpty(label))
                    {
                        label = label + ", ";
                    }
                    label = label + _translationService.GetText(translationKey) + ":" + "\u00A0" + labelPart;
                }
            }

            addToLabel(projectLabel, "group:Mobile_Main;key:SynchronizationPage_Project");
            addToLabel(areaLabel, "group:Mobile_Main;key:SynchronizationPage_Area");
            addToLabel(scaffoldLabel, "group:Mobile_Main;key:SynchronizationPage_Scaffold");
            addToLabel(statusLabel, "group:Mobile_Main;key:SynchronizationPage_Status");

            return label;
        }

        /// <summary>
        /// Only inspections flagged ShouldBeDownloaded are looked up by their server id after the
        /// second download. The others are not expected locally and produce no item.
        /// </summary>
        private async Task CheckInspectionsNewIds()
        {
            _loggerManager.Start();

            foreach (InspectionSyncValidationResult uploadedInspection in _successfullyUploadedInspections)
            {
                if (uploadedInspection.ShouldBeDownloaded)
                {
                    InspectionTaskModel newInspection = await _inspectionDataService.Get(uploadedInspection.InspectionTaskId);
                    if (newInspection == null)
                    {
                        _syncOperationInfoService.AddItem(new OperationStepInfo
                        {
                            Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_InspectionID{0}"), uploadedInspection.InspectionTaskId),
                            ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_NewlyUploadedInspectionHasNotBeenUpdatedInLocalDatabase"),
                            Success = false
                        });
                    }
                }
            }

            _loggerManager.End("6040558");
        }

        /// <summary>
        /// Every accepted request is looked up by its server RequestId after the second download;
        /// missing ones produce an error item.
        /// </summary>
        private async Task CheckRequestsNewIds()
        {
            _loggerManager.Start();

            foreach (RequestSyncValidationResult uploadedRequest in _successfullyUploadedRequests)
            {
                RequestModel newRequest = await _requestDataService.GetRequest(uploadedRequest.RequestId);
                if (newRequest == null)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_RequestID{0}"), uploadedRequest.RequestId),
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_NewlyUploadedRequestHasNotBeenUpdatedInLocalDatabase"),
                        Success = false
                    });
                }
            }

            _loggerManager.End("2214559");
        }

        /// <summary>
        /// Reports inspections that were awaiting upload before the download but are no longer
        /// afterwards. The ids are compared as a set difference: before {a, b, c} and after {a, c}
        /// report only b. Labels come from the pre-download model, because the record may no longer
        /// be in the to-upload set.
        /// </summary>
        private async Task CheckIfInspectionsToUploadAreBroken(List<InspectionTaskModel> inspectionBeforeUpdateList)
        {
            List<string> inspectionIdBeforeDownloadList = inspectionBeforeUpdateList.Select(i => i.Id).ToList();
            List<string> inspectionIdAfterDownloadList = (await _inspectionDataService.GetAllToUpload()).Select(i => i.Id).ToList();
            List<string> inspectionIdToUploadList = inspectionIdBeforeDownloadList.Except(inspectionIdAfterDownloadList).ToList();
            foreach (string id in inspectionIdToUploadList)
            {
                _syncOperationInfoService.AddItem(new OperationStepInfo
                {
                    Label = await GetHarmedInspectionLabelForSummaryItem(inspectionBeforeUpdateList.First(i => i.Id == id)),
                    ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_InspectionIsHarmed"),
                    Success = false
                });
            }
        }

        #region ScaffoldWorkLog
        /// <summary>
        /// Posts every stored scaffold work log and deletes each one the server accepts. Transport
        /// failures and rejected entries add error items labelled "day - scaffold" and stay local.
        /// </summary>
        private async Task UploadScaffoldWorkLog()
        {
            _loggerManager.Start();
            _successfullyUploadedScaffoldWorkLog = new List<WorkLogSyncValidationResult>();
            List<ScaffoldWorkLogModel> scaffoldWorkLogListToUpload = await _scaffoldWorkLogDataService.GetAll();
            int counter = 0;

            foreach (ScaffoldWorkLogModel scaffoldWorkLogToUpload in scaffoldWorkLogListToUpload)
            {
                // Every work log's scaffold must be present in the in-memory container; First
                // throws InvalidOperationException otherwise.
                ScaffoldModel scaffoldModel = _data.ScaffoldModels.First(x => x.Id == scaffoldWorkLogToUpload.ScaffoldId);
                WorkLogSyncValidationResult result = new WorkLogSyncValidationResult
                {
                    ScaffoldId = scaffoldModel.Id,
                    ScaffoldLabel = scaffoldModel.Label,
                    Day = scaffoldWorkLogToUpload.Day
                };

                // Unlike the other upload loops, progress is reported after the item's summary
                // data has been built.
                WorkProgressChangedHandler?.Invoke(new SyncProgressInfo()
                {
                    SyncStep = SyncStep.ScaffoldWorkLogUploadPending,
                    ItemsTotal = scaffoldWorkLogListToUpload.Count,
                    ItemNumber = ++counter
                });

                OperationResult<CommunicationDto<bool>> webOperationResult = await _continuationHelper.ContinueOnErrorAsync(async () =>
                {
                    return await _syncWebClient.PostWithoutCancellation<CommunicationDto<bool>>(_consts.ApiEndpoints.UploadScaffoldWorkLogData, scaffoldWorkLogToUpload);
                });

                if (!webOperationResult.Success)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = result.Day + " - " + result.ScaffoldLabel,
                        ErrorMessage = _translationService.GetText("group:Mobile_Main;key:SynchronizationPage_UploadErrorMobileApplicationConnectionRelatedProblem"),
                        Success = false
                    });
                    continue;
                }
                // A false payload means the server rejected the entry; it stays local. Otherwise
                // it counts as uploaded, and the entry is added before the local delete.
                if (!webOperationResult.Value.Data)
                {
                    _syncOperationInfoService.AddItem(new OperationStepInfo
                    {
                        Label = result.Day + " - " + result.ScaffoldLabel,
                        Success = false
                    });
                    continue;
                }
                _successfullyUploadedScaffoldWorkLog.Add(result);
                await _scaffoldWorkLogDataService.Delete(scaffoldWorkLogToUpload.Id);
                _cancellationTokenSource.Token.ThrowIfCancellationRequested();
            }

            _loggerManager.End("3476722");
        }
        #endregion
    }
}
