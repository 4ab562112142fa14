/*
 * Works out, per LEM, whether its work packages are ready to sync: whether hours are filled,
 * whether each worker-hours entry passes the time-frame checks, whether a movement exists and is
 * ready, and whether a piecework has a stored signature. ValidateLems and ValidateLem(lemId) load
 * all work packages and worker hours into instance fields, then the private ValidateLem creates or
 * updates one result object per work package. The Check* methods re-evaluate one aspect of a
 * single result and reload only the data they need. The list fields are shared working state, so
 * each public call overwrites what the previous call left in them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services
{
    public class LemReadyToSyncValidator : ILemReadyToSyncValidator
    {
        #region Fields

        private readonly ILoggerManager _loggerManager;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly IPersonManager _personManager;
        private readonly IPieceworkSignatureStorageService _pieceworkSignatureStorageService;
        private readonly IPieceworkDataService _pieceworkDataService;
        private readonly IMovementDataService _movementDataService;
        private readonly ILemReadyToSyncValidationData _lemReadyToSyncValidationData;
        private readonly IConstService _constService;

        /// <summary>
        /// Working lists shared between the public entry points and the private validators; each
        /// entry point refills the lists it needs before validating.
        /// </summary>
        private List<WorkPackageModel> _workPackagesList;
        private List<WorkerHoursModel> _workerHoursList;
        private List<PieceworkWorkPackageModel> _pieceworksList;
        private List<MovementModel> _movementsList;

        #endregion

        /// <summary>
        /// CheckHours raises this with an empty property name, which by the PropertyChanged
        /// convention tells listeners that every property may have changed.
        /// </summary>
        public event PropertyChangedEventHandler HoursAreFilledPropertyChanged;

        #region Constructor

        public LemReadyToSyncValidator(
            ILoggerManager loggerManager,
            IWorkPackageManager workPackageManager,
            IPersonManager personManager,
            IPieceworkSignatureStorageService pieceworkSignatureStorageService,
            IPieceworkDataService pieceworkDataService,
            IMovementDataService movementDataService,
            ILemReadyToSyncValidationData lemReadyToSyncValidationData,
            IConstService constService
        )
        {
            _loggerManager = loggerManager;
            _workPackageManager = workPackageManager;
            _personManager = personManager;
            _pieceworkSignatureStorageService = pieceworkSignatureStorageService;
            _pieceworkDataService = pieceworkDataService;
            _movementDataService = movementDataService;
            _lemReadyToSyncValidationData = lemReadyToSyncValidationData;
            _constService = constService;
        }

        #endregion

        #region Methods
        /// <summary>
        /// Builds one new result per distinct LemId among all work packages; for example, packages
        /// with LemIds A, A and B give two results, A and B. These results are new objects and are
        /// not taken from _lemReadyToSyncValidationData.
        /// </summary>
        public async Task<List<LemReadyToSyncValidationResult>> ValidateLems()
        {
            _loggerManager.Start();

            var lemResultList = new List<LemReadyToSyncValidationResult>();

            // Because these fields are now set, the private ValidateLem uses them and skips its
            // per-LEM loading.
            _workPackagesList = await _workPackageManager.GetAll(true);
            _workerHoursList = await _personManager.GetAllHours(true);

            foreach (var workPackage in _workPackagesList)
            {
                var lemResult = lemResultList.SingleOrDefault(x => x.LemId == workPackage.LemId);
                if (lemResult == null)
                {
                    lemResult = new LemReadyToSyncValidationResult(workPackage.LemId);
                    lemResultList.Add(lemResult);
                }
            }

            // LEMs are validated one after another; each call reloads the pieceworks and movements
            // for that LEM into the shared fields.
            foreach (var lemResult in lemResultList)
            {
                await ValidateLem(lemResult);
            }

            _loggerManager.End("5906601");
            return lemResultList;
        }

        public async Task<LemReadyToSyncValidationResult> ValidateLem(string lemId)
        {
            _loggerManager.Start();

            _workPackagesList = await _workPackageManager.GetAll(true);
            _workerHoursList = await _personManager.GetAllHours(true);

            // The result comes from the validation data store. When the LEM is unknown it is
            // registered first and then read back, so the caller gets the store's entry rather
            // than a new local object.
            var result = _lemReadyToSyncValidationData.GetResultByLemId(lemId);
            if (result == null)
            {
                _lemReadyToSyncValidationData.AddNewLem(lemId);
                result = _lemReadyToSyncValidationData.GetResultByLemId(lemId);
            }

            await ValidateLem(result);

            _loggerManager.End("1786577");
            return result;
        }

        /// <summary>
        /// Reads the stored result only and recomputes nothing. It returns false for an unknown
        /// LEM. All() over an empty collection is true, so a package with no worker entries does
        /// not block the result.
        /// </summary>
        public bool WorkerHoursAreFilledCorrectly(string lemId)
        {
            _loggerManager.Start();

            var workerHoursAreFilledPackages = false;
            var result = _lemReadyToSyncValidationData.GetResultByLemId(lemId);
            if (result != null)
            {
                var workerHoursAreReady = result.WorkPackageReadyToSyncValidationResults.All(x =>
                    x.WorkerReadyToSyncValidationResults.All(y => y.IsReadyToSync));
                workerHoursAreFilledPackages = result.AreHoursFilled &&
                                               workerHoursAreReady;
            }

            _loggerManager.End("2489419");
            return workerHoursAreFilledPackages;
        }

        public WorkPackageReadyToSyncValidationResult CheckHours(WorkPackageReadyToSyncValidationResult workPackageReadyToSyncValidationResult, decimal totalHours)
        {
            _loggerManager.Start();

            // Hours count as filled only when the total is strictly positive: 0 gives false and
            // 0.5 gives true.
            workPackageReadyToSyncValidationResult.HoursAreFilled = WorkPackageHoursAreFilled(totalHours);
            HoursAreFilledPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));

            _loggerManager.End("7971876");

            return workPackageReadyToSyncValidationResult;
        }

        /// <summary>
        /// Applies WorkerHoursTimeValidate to one worker result passed in by the caller, without
        /// looking anything up in the stored data.
        /// </summary>
        public WorkerReadyToSyncValidationResult CheckTimeFrame(WorkerReadyToSyncValidationResult workerReadyToSyncValidationResult, TimeSpan? timeFrom, TimeSpan? timeTo, decimal workerTotalHours)
        {
            _loggerManager.Start();

            var validateResult = WorkerHoursTimeValidate(timeFrom, timeTo, workerTotalHours);
            workerReadyToSyncValidationResult.CheckError(validateResult);

            _loggerManager.End("2049691");

            return workerReadyToSyncValidationResult;
        }

        public async Task<WorkPackageReadyToSyncValidationResult> CheckPieceworkSignature(string workPackageId)
        {
            _loggerManager.Start();

            // workPackageReadyToSyncValidationResult is not null, because we added new all workpackages when we validated lem
            var result = _lemReadyToSyncValidationData.GetResultByWorkPackageId(workPackageId);

            // The piecework field is replaced by a list holding only this package's piecework, or
            // an empty list. The LEM-wide contents loaded earlier are discarded, so later
            // validation sees just this package.
            var pieceworkModel = await _pieceworkDataService.GetPieceworkWorkPackage(result.WorkPackageId);
            _pieceworksList = new List<PieceworkWorkPackageModel>();
            if (pieceworkModel != null)
            {
                _pieceworksList.Add(pieceworkModel);
            }

            ValidatePieceworkSignature(result);
            
            _loggerManager.End("2418801");

            return result;
        }

        public async Task<WorkPackageReadyToSyncValidationResult> CheckMovement(string workPackageId)
        {
            _loggerManager.Start();

            // workPackageReadyToSyncValidationResult is not null, because we added new all workpackages when we validated lem
            var result = _lemReadyToSyncValidationData.GetResultByWorkPackageId(workPackageId);

            // Like CheckPieceworkSignature, this narrows _movementsList to this package's
            // movement, or to nothing, before updating the flag.
            var movementModel = await _movementDataService.GetByWorkpackageId(workPackageId);
            _movementsList = new List<MovementModel>();
            if (movementModel != null)
            {
                _movementsList.Add(movementModel);
            }

            ValidateMovementReadyToSyncField(result);
            
            _loggerManager.End("8653254");

            return result;
        }

        /// <summary>
        /// The checks run in a fixed order. With both times present, a span above
        /// TIME_RECORDING_TIME_MAX returns TooManyHours with the excess. Otherwise, declared hours
        /// longer than the span return TimeFrameExceeded with the shortfall. Only after that, and
        /// also when either time is missing, is the total compared with
        /// TIME_RECORDING_WORKER_TOTAL_HOURS_MAX.
        /// </summary>
        public WorkerHoursTimeValidateResult WorkerHoursTimeValidate(TimeSpan? timeFrom, TimeSpan? timeTo, decimal workerTotalHours)
        {
            if (timeFrom.HasValue && timeTo.HasValue)
            {
                var maxTimeFrame = TimeSpan.FromHours((double)_constService.TIME_RECORDING_TIME_MAX);

                var workerTotalTime = CalculateTimeFrame(timeFrom, timeTo);

                if (workerTotalTime > maxTimeFrame)
                {
                    var difference = workerTotalTime - maxTimeFrame;
                    return new WorkerHoursTimeValidateResult(WorkerHoursTimeValidateResultCode.TooManyHours, difference);
                }

                var mustBeTotalTime = workerTotalHours.ToTimeSpan();

                // Only declared hours longer than the span are an error. A span longer than the
                // declared hours passes this check.
                var timeFrameDifference = mustBeTotalTime - workerTotalTime;

                if (timeFrameDifference > TimeSpan.Zero)
                {
                    return new WorkerHoursTimeValidateResult(WorkerHoursTimeValidateResultCode.TimeFrameExceeded, timeFrameDifference);
                }
            }

            if (workerTotalHours > _constService.TIME_RECORDING_WORKER_TOTAL_HOURS_MAX)
            {
                return new WorkerHoursTimeValidateResult(WorkerHoursTimeValidateResultCode.TotalHoursOverflow);
            }

            // A default-constructed result is what a passed check returns.
            return new WorkerHoursTimeValidateResult();
        }

        /// <summary>
        /// A span whose end is earlier than its start is taken to cross midnight. For example,
        /// 22:00 (79200 s) to 06:00 (21600 s) gives -57600 s, plus 86400 s is 28800 s, which is 8
        /// hours. Equal times give zero, not 24 hours, and a missing time also gives zero.
        /// </summary>
        public TimeSpan CalculateTimeFrame(TimeSpan? from, TimeSpan? to)
        {
            if (!from.HasValue || !to.HasValue)
            {
                return TimeSpan.Zero;
            }

            var oneDay = new TimeSpan(24, 0, 0).TotalSeconds;
            var result = to.Value.TotalSeconds - from.Value.TotalSeconds;
            if (result < 0)
            {
                result = result + oneDay;
            }

            return TimeSpan.FromSeconds(result);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Falls back to per-LEM loading only when the fields are null. Pieceworks and movements
        /// are reloaded for this LEM on every call. The signature list is fetched once per call and
        /// shared by every package.
        /// </summary>
        private async Task ValidateLem(LemReadyToSyncValidationResult result)
        {
            _loggerManager.Start();

            if (_workPackagesList == null)
            {
                _workPackagesList = await _workPackageManager.GetAll(result.LemId);
            }

            if (_workerHoursList == null)
            {
                _workerHoursList = await _personManager.GetAllHoursByLem(result.LemId);
            }

            _pieceworksList = await _pieceworkDataService.GetAllByLem(result.LemId);
            _movementsList = await _movementDataService.GetAll(result.LemId);

            var allSignatureInfoList = _pieceworkSignatureStorageService.GetAllSignatureInfoList();

            foreach (var workPackage in _workPackagesList)
            {
                // The field may hold work packages of every LEM, so packages belonging to other
                // LEMs are skipped.
                if (workPackage.LemId != result.LemId)
                {
                    continue;
                }

                var workerHoursFiltered = _workerHoursList.Where(x => x.WorkPackageId == workPackage.Id).ToList();

                // Reusing an existing package result makes repeated validation update it in place
                // instead of adding a duplicate. SingleOrDefault throws if two results already
                // share a WorkPackageId.
                var workPackageReadyToSyncValidationResult = result.WorkPackageReadyToSyncValidationResults.SingleOrDefault(x => x.WorkPackageId == workPackage.Id);
                if (workPackageReadyToSyncValidationResult == null)
                {
                    workPackageReadyToSyncValidationResult = new WorkPackageReadyToSyncValidationResult(workPackage.Id);
                    result.WorkPackageReadyToSyncValidationResults.Add(workPackageReadyToSyncValidationResult);
                }

                // The package total sums every entry's standard hours, overtime and double time;
                // for example, entries 6+1.5+0.5 and 2+0+0 give 10.
                var workerTotalHoursSum = workerHoursFiltered.Sum(GetWorkerTotalHours);

                workPackageReadyToSyncValidationResult.HoursAreFilled = WorkPackageHoursAreFilled(workerTotalHoursSum);

                ValidateWorkerHoursTimeFrame(workPackageReadyToSyncValidationResult, workerHoursFiltered);

                ValidateMovementReadyToSyncField(workPackageReadyToSyncValidationResult);

                ValidatePieceworkSignature(workPackageReadyToSyncValidationResult, allSignatureInfoList);
            }

            _loggerManager.End("6508936");
        }

        private bool WorkPackageHoursAreFilled(decimal totalHours)
        {
            return totalHours > 0.0m;
        }

        /// <summary>
        /// Finds or creates one worker result per hours entry by WorkerHourId. The entry's times
        /// are read as seconds and are used only when both are present. Otherwise both stay null,
        /// so only the total-hours cap is checked.
        /// </summary>
        private void ValidateWorkerHoursTimeFrame(WorkPackageReadyToSyncValidationResult workPackageReadyToSyncValidationResult, IEnumerable<WorkerHoursModel> workerHoursFiltered)
        {
            foreach (var workerHoursModel in workerHoursFiltered)
            {
                var workerHoursTimeResult = workPackageReadyToSyncValidationResult.WorkerReadyToSyncValidationResults.SingleOrDefault(x => x.WorkerHourId == workerHoursModel.Id);
                if (workerHoursTimeResult == null)
                {
                    workerHoursTimeResult = new WorkerReadyToSyncValidationResult(workerHoursModel.Id);
                    workPackageReadyToSyncValidationResult.WorkerReadyToSyncValidationResults.Add(workerHoursTimeResult);
                }

                TimeSpan? timeFrom = null;
                TimeSpan? timeTo = null;
                if (workerHoursModel.TimeFrom.HasValue &&
                    workerHoursModel.TimeTo.HasValue)
                {
                    timeFrom = TimeSpan.FromSeconds(workerHoursModel.TimeFrom.Value);
                    timeTo = TimeSpan.FromSeconds(workerHoursModel.TimeTo.Value);
                }

                var validateResult = WorkerHoursTimeValidate(timeFrom, timeTo, GetWorkerTotalHours(workerHoursModel));

                workerHoursTimeResult.CheckError(validateResult);
            }
        }

        private decimal GetWorkerTotalHours(WorkerHoursModel workerHoursModel)
        {
            // Total hours are the sum of the three hour kinds, with no weighting.
            return workerHoursModel.StandardHours + workerHoursModel.Overtime + workerHoursModel.DoubleTime;
        }

        private void ValidateMovementReadyToSyncField(WorkPackageReadyToSyncValidationResult result)
        {
            // SingleOrDefault throws if the list holds more than one movement for the same
            // package.
            var movement = _movementsList.SingleOrDefault(x => x.WorkPackageId == result.WorkPackageId);

            // The value is null when the package has no movement; otherwise it is the movement's
            // own IsReadyToSync value.
            result.IsMovementReadyToSync = movement?.IsReadyToSync;
        }

        /// <summary>
        /// This overload is for single-package checks and fetches the signature list itself.
        /// </summary>
        private void ValidatePieceworkSignature(WorkPackageReadyToSyncValidationResult result)
        {
            var allSignatureInfoList = _pieceworkSignatureStorageService.GetAllSignatureInfoList();

            ValidatePieceworkSignature(result, allSignatureInfoList);
        }

        /// <summary>
        /// The result is null when the package has no piecework, true when a stored signature has
        /// the piecework's Id, and false otherwise.
        /// </summary>
        private void ValidatePieceworkSignature(WorkPackageReadyToSyncValidationResult result, List<SignatureInfo> allSignatureInfoList)
        {
            // determine, whether the workpackage has a piecework signed
            var pieceworkModel = _pieceworksList.SingleOrDefault(x => x.WorkPackageId == result.WorkPackageId);
            if (pieceworkModel == null)
            {
                result.IsPieceworkSigned = null;
            }
            else
            {
                var storedPieceworkSignature = allSignatureInfoList.SingleOrDefault(x => x.Id == pieceworkModel.Id);

                result.IsPieceworkSigned = storedPieceworkSignature != null;
            }
        }

        #endregion
    }
}
