/*
 * Shows the worker hours of one work package in the current LEM as a single group, with time
 * pickers and sliders. On loading it reads the LEM's worker-hour DTOs and keeps only the package
 * id found in the navigation bucket. It builds a WorkerViewModel per person and wraps them in a
 * WorkPackageTimeSheetViewModel, then fills labels, totals, validation flags and the initial
 * slider connection. Every worker's PropertyChanged goes to OnWorkerChanged, which recalculates
 * standard time, copies the change to the other workers while sliders are connected, registers
 * values with the saving helper and re-validates the group. Values are persisted only when a
 * command or a "cleared" message calls the helper's Save methods.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.LEM.WorkerHoursPage;
using ZalreTia.ViewModel.LEM.WorkPackagePage;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.ViewModel.LEM.WorkPackagesPage
{
    public class WorkPackageTimeSheetPageViewModel : PageViewModel
    {
        private readonly IUserManager _userManager;
        private readonly ILemReadyToSyncValidator _lemReadyToSyncValidator;
        private readonly ILemReadyToSyncValidationData _lemReadyToSyncValidationData;
        private readonly ILemTimeSliderHelper _lemTimeSliderHelper;
        private readonly IWorkPackageSavingHoursHelper _workPackageSavingHoursHelper;
        private readonly INavigationService _navigationService;
        private readonly ICommandFactory _commandFactory;
        private readonly IPopupHelper _popupHelper;
        private readonly IMessagingHelper _messagingHelper;
        private readonly ILemManager _lemManager;
        /// <summary>
        /// Used for the jobsite time step; the second container field below is the one handed to
        /// each group view model.
        /// </summary>
        private readonly IAppDataContainer _data;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly IOperationHelper _operation;
        private readonly ITranslationService _translationService;
        private readonly IMovementDataService _movementDataService;
        private readonly IConstService _consts;
        private readonly IAppDataContainer _appDataContainer;
        private readonly IAwaiterForAnswerService _awaiterForAnswerService;

        private ICommand _editCommand;
        private ICommand _connectSlidersCommand;
        private ICommand _workerHoursCommand;
        private ICommand _workPackageHoursCommand;
        private ICommand _workerValidationCommand;
        private ICommand _hourSliderDragCompletedCommand;
        private ICommand _overTimeUpdatedCommand;
        private ICommand _doubleTimeUpdatedCommand;
        private ICommand _timeFromUpdatedCommand;
        private ICommand _timeToUpdatedCommand;
        private ICommand? _standardTimePickerOkCommand;
        private ObservableCollection<WorkPackageTimeSheetViewModel>? _workerList;
        private ScrollToItem? _scrollToItem;
        /// <summary>
        /// Validation result for the whole current LEM, read by FillWorkPackageGroupProperties; it
        /// stays null when the LEM is read-only and nothing is cached, so local-only packages then
        /// count as not prepared.
        /// </summary>
        private LemReadyToSyncValidationResult? _lemReadyToSyncValidationResult;
        private WorkPackageModel? _workPackage = null;

        #region Public

        /// <summary>
        ///     Worker group list
        /// </summary>
        public ObservableCollection<WorkPackageTimeSheetViewModel> WorkerList
        {
            get
            {
                // Creates an empty collection on first read, so bindings and command handlers get
                // a list before LoadWorkPackageGroups has run.
                if (_workerList == null)
                {
                    _workerList = new ObservableCollection<WorkPackageTimeSheetViewModel>();
                }

                return _workerList;
            }

            set
            {
                // LoadWorkPackageGroups replaces the whole collection through this setter, so one
                // change notification covers the reload.
                SetProperty(ref _workerList, value);
            }
        }

        /// <summary>
        /// Falls back to 0 when the jobsite defines no time step interval.
        /// </summary>
        public int TimeStepInterval => _data.Jobsite.TimeStepInterval ?? 0;

        /// <summary>
        ///     Determines whether the time sliders are visible or not
        /// </summary>
        public bool SliderIsVisible => _lemTimeSliderHelper.IsSliderVisible();

        /// <summary>
        ///     Workers hours are not editable (read only time tracking)
        /// </summary>
        public bool HoursAreNotEditable => _lemManager.IsLemReadOnly;

        /// <summary>
        ///     Determines if the slider group is editabl
        /// </summary>
        public bool SliderIsVisibleAndPageEditable => SliderIsVisible && !_lemManager.IsLemReadOnly;

        /// <summary>
        ///     Maximum time value that can be set in picker
        /// </summary>
        public TimeSpan MaximumTime => TimeSpan.FromHours(_consts.TIME_RECORDING_TIME_MAX);

        #endregion

        #region Commands

        /// <summary>
        ///     Command for edit button
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                // Built once and cached in the field; the command parameter is the work package
                // id.
                return _editCommand
                       ?? (_editCommand =
                           _commandFactory.CreateCommand<string>(workPackageId => _operation.UserActionAsync(async () =>
                           {
                               // The current id is set before the push, so it is already in the
                               // manager when WorkPackagePage is created.
                               _workPackageManager.SetCurrentId(workPackageId);
                               await _navigationService.PushViewAsync(typeof(WorkPackagePageViewModel));
                           })));
            }
        }

        /// <summary>
        /// Explains a worker's hour problem in a popup; the command parameter is the worker whose
        /// marker was tapped.
        /// </summary>
        public ICommand WorkerValidationCommand
        {
            get
            {
                return _workerValidationCommand
                       ?? (_workerValidationCommand =
                           _commandFactory.CreateCommand<WorkerViewModel>(workerViewModel =>
                               _operation.UserActionAsync(async () =>
                               {
                                   // Sums the three categories, e.g. 8 h standard + 1 h 30 min
                                   // overtime + 0 double time gives 9.5 total hours, passed on as
                                   // a decimal.
                                   var workedHours = workerViewModel.StandardTime + workerViewModel.OverTime +
                                                     workerViewModel.DoubleTime;

                                   var checkTimeResult = _lemReadyToSyncValidator.WorkerHoursTimeValidate(
                                       workerViewModel.TimeFrom, workerViewModel.TimeTo, (decimal)workedHours.TotalHours);

                                   string messageText = string.Empty;
                                   // Formats the difference as hours and minutes, e.g. 1 h 15 min
                                   // becomes "01:15"; the hh part does not include whole days.
                                   var difference = checkTimeResult.Difference.ToString(@"hh\:mm");

                                   // Only these three codes produce text; for any other code
                                   // messageText stays empty and the popup below still appears
                                   // with just its title.
                                   switch (checkTimeResult.ErrorCode)
                                   {
                                       case WorkerHoursTimeValidateResultCode.TimeFrameExceeded:
                                           messageText = string.Format(_translationService.GetText(
                                               "group:Mobile_Main;key:WorkPackagesPage_Message_PleaseDecreaseTheWorkingHoursBy{0}"), difference);
                                           break;

                                       case WorkerHoursTimeValidateResultCode.TooManyHours:
                                           // The frame limit from the constants fills the first
                                           // placeholder and the formatted difference fills the
                                           // second.
                                           messageText = string.Format(
                                               _translationService.GetText(
                                                   "group:Mobile_Main;key:WorkPackagesPage_Message_TheTimeFrameExceeds{0}HoursBy{1}"), _consts.TIME_RECORDING_TIME_MAX,
                                               difference);
                                           break;

                                       case WorkerHoursTimeValidateResultCode.TotalHoursOverflow:
                                           // This message only names the worker total maximum; the
                                           // difference is not used.
                                           messageText = string.Format(
                                               _translationService.GetText(
                                                   "group:Mobile_Main;key:WorkPackagesPage_Message_WorkerTotalHoursExceeds{0}Hours"), _consts.TIME_RECORDING_WORKER_TOTAL_HOURS_MAX);
                                           break;
                                   }

                                   await _popupHelper.ShowMessageAsync(
                                       _translationService.GetText(
                                           "group:Mobile_Main;key:WorkPackagesPage_Message_Title_WorkPackageIssues"),
                                       messageText);


                               })));
            }
        }

        /// <summary>
        ///     Command for connect sliders button
        /// </summary>
        public ICommand ConnectSlidersCommand
        {
            get
            {
                // Toggles whether the group's sliders move together; the parameter is the work
                // package id.
                return _connectSlidersCommand
                       ?? (_connectSlidersCommand =
                           _commandFactory.CreateCommand<string>(workPackageId => _operation.UserAction(() =>
                           {
                               // Single needs exactly one group with this id and throws otherwise;
                               // groups come from distinct GroupBy keys, so a duplicate cannot
                               // come from the load.
                               var workPackage = WorkerList.Single(x => x.WorkPackageId == workPackageId);
                               // While disconnected, SetTimeInGroup leaves the other workers alone
                               // and edits stay on the edited worker.
                               workPackage.AreSlidersDisconnected = !workPackage.AreSlidersDisconnected;
                           })));
            }
        }

        /// <summary>
        ///     Command for worker hours item
        /// </summary>
        public ICommand WorkerHoursCommand
        {
            get
            {
                return _workerHoursCommand
                       ?? (_workerHoursCommand = _commandFactory.CreateCommand<WorkerViewModel>(
                           workerViewModel => _operation.UserActionAsync(async () =>
                           {
                               // Opening one worker's hours disconnects the group first, so later
                               // edits to that worker are not copied to the rest of the group.
                               WorkerList.Single(x => x.WorkPackageId == workerViewModel.WorkPackageId)
                                   .AreSlidersDisconnected = true;
                               // The package is made current before navigating, and the worker
                               // hours id goes through the navigation bucket in
                               // GoToWorkerHoursPage.
                               _workPackageManager.SetCurrentId(workerViewModel.WorkPackageId);
                               await GoToWorkerHoursPage(workerViewModel.WorkerHoursId);
                           })));
            }
        }

        /// <summary>
        ///     Command for WP refresh time and hours
        /// </summary>
        public ICommand WorkPackageHoursCommand
        {
            get
            {
                return _workPackageHoursCommand
                       ?? (_workPackageHoursCommand =
                           _commandFactory.CreateCommand<string>(workPackageId => _operation.UserActionAsync(async () =>
                           {
                               // Logs the id that is about to be set as current.
                               _loggerManager.InvestigationTempInfo($"workPackageId: {workPackageId}");
                               _workPackageManager.SetCurrentId(workPackageId);
                               await _navigationService.PushViewAsync(typeof(WorkPackageHoursPageViewModel));
                           })));
            }
        }

        /// <summary>
        /// Time From updated command
        /// </summary>
        public ICommand TimeFromUpdatedCommand
        {
            get
            {
                // The command parameter is ignored; SaveTimeFromPickerData also saves standard
                // time because a new start time can recalculate it.
                return _timeFromUpdatedCommand ?? (_timeFromUpdatedCommand = _commandFactory.CreateCommand<object>(obj => _operation.UserActionAsync(async () =>
                {
                    await SaveTimeFromPickerData();
                })));
            }
        }

        /// <summary>
        /// Time To updated command
        /// </summary>
        public ICommand TimeToUpdatedCommand
        {
            get
            {
                // The command parameter is ignored; like the start time, a new end time can change
                // standard time, so both are saved.
                return _timeToUpdatedCommand ?? (_timeToUpdatedCommand = _commandFactory.CreateCommand<object>(obj => _operation.UserActionAsync(async () =>
                {
                    await SaveTimeToPickerData();
                })));
            }
        }

        public ICommand StandardTimePickerOkCommand
        {
            // The picker's OK saves standard time only; overtime and double time have their own
            // commands.
            get { return _standardTimePickerOkCommand ?? (_standardTimePickerOkCommand = _commandFactory.CreateCommand<object>(obj => _operation.UserActionAsync(async () => { await SaveStandardTimePickerData(); }))); }
        }

        /// <summary>
        /// Over time updated command
        /// </summary>
        public ICommand OverTimeUpdatedCommand
        {
            get
            {
                // Parameterless command; only overtime is saved, since overtime changes never
                // recalculate other values.
                return _overTimeUpdatedCommand ?? (_overTimeUpdatedCommand = _commandFactory.CreateCommand(() => _operation.UserActionAsync(async () =>
                {
                    await SaveOverTimePickerData();
                })));
            }
        }

        /// <summary>
        /// Dobule time updated command
        /// </summary>
        public ICommand DoubleTimeUpdatedCommand
        {
            get
            {
                // Parameterless command that saves only double time.
                return _doubleTimeUpdatedCommand ?? (_doubleTimeUpdatedCommand = _commandFactory.CreateCommand(() => _operation.UserActionAsync(async () =>
                {
                    await SaveDoubleTimePickerData();
                })));
            }
        }

        /// <summary>
        /// Hour slider dragcompleted command
        /// </summary>
        public ICommand HourSliderDragCompletedCommand
        {
            get
            {
                // Releasing the hour slider takes the same save path as the standard time picker's
                // OK button.
                return _hourSliderDragCompletedCommand ?? (_hourSliderDragCompletedCommand = _commandFactory.CreateCommand(() => _operation.UserActionAsync(async () => { await SaveStandardTimePickerData(); })));
            }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Stores the services and subscribes this instance to the five "cleared" messages, each of
        /// which runs the same save as the matching command.
        /// </summary>
        public WorkPackageTimeSheetPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILemManager lemManager,
            IWorkPackageManager workPackageManager,
            ILoggerManager loggerManager,
            IOperationHelper operation,
            ITranslationService translationService,
            IMovementDataService movementDataService,
            IAppDataContainer dataContainer,
            IConstService consts,
            IUserManager userManager,
            ILemReadyToSyncValidator lemReadyToSyncValidator,
            ILemReadyToSyncValidationData lemReadyToSyncValidationData,
            ILemTimeSliderHelper lemTimeSliderHelper,
            IWorkPackageSavingHoursHelper workPackageSavingHoursHelper,
            IAppDataContainer appDataContainer,
            IAwaiterForAnswerService awaiterForAnswerService
            ) :
            base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _navigationService = navigationService;
            _commandFactory = commandFactory;
            _popupHelper = popupHelper;
            _messagingHelper = messagingHelper;
            _lemManager = lemManager;
            _data = dataContainer;
            _workPackageManager = workPackageManager;
            _operation = operation;
            _translationService = translationService;
            _movementDataService = movementDataService;
            _consts = consts;
            _userManager = userManager;
            _lemReadyToSyncValidator = lemReadyToSyncValidator;
            _lemReadyToSyncValidationData = lemReadyToSyncValidationData;
            _lemTimeSliderHelper = lemTimeSliderHelper;
            _workPackageSavingHoursHelper = workPackageSavingHoursHelper;
            _appDataContainer = appDataContainer;
            _awaiterForAnswerService = awaiterForAnswerService;

            // A cleared end time saves end time and then standard time; the ExecAsync call is not
            // awaited, so End is logged once the call returns.
            _messagingHelper.Subscribe<WorkerViewModel, WorkerViewModel>(this, MessagesTypes.TimeRecordingTimeToCleared, (sender, signatureInfo) =>
            {
                _loggerManager.Start();
                _operation.ExecAsync(async () => { await SaveTimeToPickerData(); });
                _loggerManager.End();
            });

            // A cleared start time saves start time and then standard time.
            _messagingHelper.Subscribe<WorkerViewModel, WorkerViewModel>(this, MessagesTypes.TimeRecordingTimeFromCleared, (sender, signatureInfo) =>
            {
                _loggerManager.Start();
                _operation.ExecAsync(async () => { await SaveTimeFromPickerData(); });
                _loggerManager.End();
            });

            // A cleared standard time saves only standard time.
            _messagingHelper.Subscribe<WorkerViewModel, WorkerViewModel>(this, MessagesTypes.TimeRecordingStandardTimeCleared, (sender, signatureInfo) =>
            {
                _loggerManager.Start();
                _operation.ExecAsync(async () => { await SaveStandardTimePickerData(); });
                _loggerManager.End();
            });

            // A cleared overtime saves only overtime.
            _messagingHelper.Subscribe<WorkerViewModel, WorkerViewModel>(this, MessagesTypes.TimeRecordingOverTimeCleared, (sender, signatureInfo) =>
            {
                _loggerManager.Start();
                _operation.ExecAsync(async () => { await SaveOverTimePickerData(); });
                _loggerManager.End();
            });

            // A cleared double time saves only double time.
            _messagingHelper.Subscribe<WorkerViewModel, WorkerViewModel>(this, MessagesTypes.TimeRecordingDoubleTimeCleared, (sender, signatureInfo) =>
            {
                _loggerManager.Start();
                _operation.ExecAsync(async () => { await SaveDoubleTimePickerData(); });
                _loggerManager.End();
            });
        }
        #endregion

        /// <summary>
        /// Attached to every WorkerViewModel created on load; it maps the five time properties to a
        /// TimeRecordingType, and any other property name, such as IsValid, is ignored.
        /// </summary>
        private void OnWorkerChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores senders that are not workers.
            if (sender is not WorkerViewModel workerViewModel)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case nameof(workerViewModel.TimeFrom):
                    UpdateWorker(workerViewModel, TimeRecordingType.TimeFrom);
                    break;
                case nameof(workerViewModel.TimeTo):
                    UpdateWorker(workerViewModel, TimeRecordingType.TimeTo);
                    break;
                case nameof(workerViewModel.StandardTime):
                    UpdateWorker(workerViewModel, TimeRecordingType.StandardTime);
                    break;
                case nameof(workerViewModel.OverTime):
                    UpdateWorker(workerViewModel, TimeRecordingType.OverTime);
                    break;
                case nameof(workerViewModel.DoubleTime):
                    UpdateWorker(workerViewModel, TimeRecordingType.DoubleTime);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the groups from the manager's data each time the page loads.
        /// </summary>
        public override async Task OnLoading()
        {
            _loggerManager.Start();
            await LoadWorkPackageGroups();
            _loggerManager.End();
        }

        #region Private Methods

        /// <summary>
        /// Processes Timer picker data assigns to select object property
        /// </summary>
        private async Task SaveTimeToPickerData()
        {
            // End time is saved first, then standard time, which RecalculateStandardTime may have
            // derived from the new frame.
            await _workPackageSavingHoursHelper.SaveTimeTo();
            await _workPackageSavingHoursHelper.SaveStandardTime();
        }

        /// <summary>
        /// Processes Timer picker data assigns to select object property
        /// </summary>
        private async Task SaveTimeFromPickerData()
        {
            // Start time is saved first, then standard time, which may have been recalculated from
            // the new frame.
            await _workPackageSavingHoursHelper.SaveTimeFrom();
            await _workPackageSavingHoursHelper.SaveStandardTime();
        }

        private async Task SaveStandardTimePickerData()
        {
            await _workPackageSavingHoursHelper.SaveStandardTime();
        }

        /// <summary>
        /// Processes Timer picker data assigns to select object property
        /// </summary>
        private async Task SaveOverTimePickerData()
        {
            await _workPackageSavingHoursHelper.SaveOverTime();
        }

        /// <summary>
        /// Processes Timer picker data assigns to select object property
        /// </summary>
        private async Task SaveDoubleTimePickerData()
        {
            await _workPackageSavingHoursHelper.SaveDoubleTime();
        }

        /// <summary>
        /// Goto group hours page
        /// </summary>
        /// <param name="workerHoursId">Worker hours id</param>
        private async Task GoToWorkerHoursPage(string workerHoursId)
        {
            _loggerManager.Start();
            // Puts the worker hours id in the bucket for WorkerHoursPageViewModel before the push,
            // keyed by BucketItem.WorkerHoursId.
            _navigationService.PutToBucketBeforePushTo<WorkerHoursPageViewModel>(workerHoursId,
                BucketItem.WorkerHoursId, this);

            await _navigationService.PushViewAsync(typeof(WorkerHoursPageViewModel));
            _loggerManager.End();
        }

        /// <summary>
        /// Runs one edit through the whole pipeline inside ExecAsync, with saving turned off while
        /// values are still changing.
        /// </summary>
        private void UpdateWorker(WorkerViewModel worker, TimeRecordingType type)
        {
            _operation.ExecAsync(async () =>
            {
                // Turns saving off so the helper does not persist values until recalculation,
                // copying and tracking are finished.
                _workPackageSavingHoursHelper.CanBeSaved(false);
                // Detaches the handler so recalculated values set on this worker do not start
                // another UpdateWorker.
                worker.PropertyChanged -= OnWorkerChanged;
                // Order matters: the edited worker is recalculated and tracked first, then its
                // value is copied to the group, and totals are computed last so they include the
                // copied values.
                await UpdateWorkerViewModel(worker, type);
                await SetTimeInGroup(worker, type);
                ValidateWorkerAndSetTotalHoursInGroup(worker);
                // Reattaches the handler and turns saving back on once the group is consistent.
                worker.PropertyChanged += OnWorkerChanged;
                _workPackageSavingHoursHelper.CanBeSaved(true);
            });
        }

        /// <summary>
        /// Registers the worker's current value for one category with the saving helper, keyed by
        /// WorkerHoursId; types other than the five listed are not tracked.
        /// </summary>
        private void TrackWorkerForSaving(WorkerViewModel worker, TimeRecordingType type)
        {
            switch (type)
            {
                case TimeRecordingType.TimeFrom:
                    _workPackageSavingHoursHelper.TrackTimeFromItem(worker.WorkerHoursId, worker.TimeFrom);
                    break;

                case TimeRecordingType.TimeTo:
                    _workPackageSavingHoursHelper.TrackTimeToItem(worker.WorkerHoursId, worker.TimeTo);
                    break;

                case TimeRecordingType.StandardTime:
                    _workPackageSavingHoursHelper.TrackStItem(worker.WorkerHoursId, worker.StandardTime);
                    break;

                case TimeRecordingType.OverTime:
                    _workPackageSavingHoursHelper.TrackOtItem(worker.WorkerHoursId, worker.OverTime);
                    break;

                case TimeRecordingType.DoubleTime:
                    _workPackageSavingHoursHelper.TrackDtItem(worker.WorkerHoursId, worker.DoubleTime);
                    break;
            }
        }

        private async Task LoadWorkPackageGroups()
        {
            _loggerManager.Start();

            // Marks the page as busy until every group has its labels, totals and slider state.
            IsLoadingData = true;

            // Awaited for its effect on the manager; the return value is not used here.
            await _workPackageManager.GetCurrent();

            // Gets worker-hour rows for every work package of the current LEM; filtering happens
            // below.
            var workerHours = await _workPackageManager.GetListItemDtoList(_lemManager.CurrentLemId);

            // Reuses a cached LEM validation result; a new one is computed only when the LEM is
            // editable and nothing is cached.
            _lemReadyToSyncValidationResult = _lemReadyToSyncValidationData.GetResultByLemId(_lemManager.CurrentLemId);

            if (!_lemManager.IsLemReadOnly && _lemReadyToSyncValidationResult == null)
            {
                _lemReadyToSyncValidationResult = await _lemReadyToSyncValidator.ValidateLem(_lemManager.CurrentLemId);
            }

            // The package id in the navigation bucket selects which package this sheet shows.
            string currentWorkPackageId =
                _navigationService.LookIntoBucketAt<string>(BucketItem.WorkPackageIdForTimeSheet, this);

            // Filtering on one id leaves at most one group; rows with other ids are dropped.
            var groupsByWorkPackage = workerHours
                .Where(w => w.WorkPackageId == currentWorkPackageId)
                .OrderBy(x => x.WorkPackageId)
                .GroupBy(x => x.WorkPackageId);

            var temporaryGroup = new List<WorkPackageTimeSheetViewModel>();

            foreach (var workPackageDtoGroup in groupsByWorkPackage)
            {
                // Insert(0) places each new group in front, so several groups would end up in
                // reverse order.
                temporaryGroup.Insert(0, CreateWorkPackageTimeSheetViewModel(workPackageDtoGroup));
            }

            // The list is built first and assigned once, so the UI sees one collection change.
            WorkerList = new ObservableCollection<WorkPackageTimeSheetViewModel>(temporaryGroup);

            foreach (var groupViewModel in WorkerList)
            {
                // Labels set in CreateWorkPackageTimeSheetViewModel must exist before this step;
                // totals and slider connection follow from the workers' loaded hours.
                FillWorkPackageGroupProperties(groupViewModel);
                ValidateWorkerAndSetTotalHoursInGroup(groupViewModel);
                SetSliderConnection(groupViewModel);
            }

            IsLoadingData = false;
            _loggerManager.End();
        }

        /// <summary>
        /// A null worker is ignored; start and end changes recalculate standard time, while the
        /// other categories need no extra step, and the changed category is tracked in every case.
        /// </summary>
        private async Task UpdateWorkerViewModel(WorkerViewModel worker, TimeRecordingType type)
        {
            if (worker == null)
            {
                return;
            }

            switch (type)
            {
                case TimeRecordingType.TimeFrom:
                    await RecalculateStandardTime(worker);
                    break;

                case TimeRecordingType.TimeTo:
                    await RecalculateStandardTime(worker);
                    break;

                case TimeRecordingType.StandardTime:
                    //Nothing extra required
                    break;

                case TimeRecordingType.OverTime:
                    break;

                case TimeRecordingType.DoubleTime:
                    break;
            }

            TrackWorkerForSaving(worker, type);
        }

        /// <summary>
        /// Recalculation needs both frame ends; without either, standard time stays as it is.
        /// </summary>
        private async Task RecalculateStandardTime(WorkerViewModel worker)
        {
            if (worker.TimeFrom == null || worker.TimeTo == null)
            {
                return;
            }

            //Only recalculation standard time if there is no overtime or doubletime
            if (worker.OverTime.Ticks == 0 && worker.DoubleTime.Ticks == 0)
            {
                // An existing standard value needs the user's consent before it is overwritten; a
                // zero value is replaced without asking.
                if (worker.StandardTime.Ticks != 0)
                {
                    // The first worker to get here in a round asks the question; other workers in
                    // the same group edit skip the popup and wait for that same answer.
                    if (_awaiterForAnswerService.IsAlreadyAnswered == false)
                    {
                        _awaiterForAnswerService.MarkAsAlreadyAnswered();
                        var isConfirmed = await _popupHelper.ShowConfirmAsync(
                            _translationService.GetText(
                                "group:Mobile_Main;key:WorkPackagesPage_Message_Recalculation"),
                            _translationService.GetText(
                                "group:Mobile_Main;key:WorkPackagesPage_Message_DoYouWantToRecalculateRegularHours"),
                            _translationService.GetText(
                                "group:Mobile_Main;key:WorkPackagesPage_Message_Recalculation_Yes"),
                            _translationService.GetText(
                                "group:Mobile_Main;key:WorkPackagesPage_Message_Recalculation_No"));
                        _awaiterForAnswerService.SetResult(isConfirmed);
                    }

                    // Each worker awaits the shared answer; on yes its standard time becomes the
                    // frame computed by the validator, on no it keeps its value.
                    if (await _awaiterForAnswerService.WaitForAnswer())
                        worker.StandardTime = _lemReadyToSyncValidator.CalculateTimeFrame(worker.TimeFrom, worker.TimeTo);
                }
                else
                {
                    // With no standard time yet, the frame is applied directly, e.g. a 07:00–15:30
                    // frame becomes that worker's standard time.
                    worker.StandardTime = _lemReadyToSyncValidator.CalculateTimeFrame(worker.TimeFrom, worker.TimeTo);
                    // The shared awaiter still gets a result here, false, without the question
                    // being marked as answered.
                    _awaiterForAnswerService.SetResult(false);
                }

                // Standard time is tracked here whether or not it changed, including when the user
                // declined.
                TrackWorkerForSaving(worker, TimeRecordingType.StandardTime);
            }
        }

        /// <summary>
        /// Copies one edited value to the other workers of the same group while its sliders are
        /// connected, then resets the shared recalculation answer.
        /// </summary>
        private async Task SetTimeInGroup(WorkerViewModel worker, TimeRecordingType type)
        {
            var workPackageGroupViewModel = WorkerList.FirstOrDefault(workPackageGroup =>
                workPackageGroup.WorkPackageId.Equals(worker.WorkPackageId));

            // Workers whose package has no group on this page are skipped.
            if (workPackageGroupViewModel == null)
            {
                return;
            }

            if (workPackageGroupViewModel.AreSlidersDisconnected)
            {
                // With disconnected sliders nothing is copied, but after a frame edit the awaiter
                // is reset so the next edit asks again.
                if (type == TimeRecordingType.TimeFrom || type == TimeRecordingType.TimeTo)
                {
                    _awaiterForAnswerService.Reset();
                }
                return;
            }

            // E.g. workers A, B and C are connected and A's end time becomes 16:00: B and C each
            // get 16:00, are recalculated using A's one answer, and are tracked.
            foreach (var item in workPackageGroupViewModel)
            {
                // Workers are compared by person id, so only the edited worker is skipped.
                if (item.Id != worker.Id)
                {
                    // The handler is removed while copying so these assignments do not start
                    // UpdateWorker for each item.
                    item.PropertyChanged -= OnWorkerChanged;

                    switch (type)
                    {
                        case TimeRecordingType.TimeFrom:
                            // Only differing values are copied, so an unchanged worker is not
                            // recalculated and no prompt is awaited for it.
                            if (!Equals(item.TimeFrom, worker.TimeFrom))
                            {
                                item.TimeFrom = worker.TimeFrom;
                                await RecalculateStandardTime(item);
                            }

                            break;

                        case TimeRecordingType.TimeTo:
                            if (!Equals(item.TimeTo, worker.TimeTo))
                            {
                                item.TimeTo = worker.TimeTo;
                                await RecalculateStandardTime(item);
                            }

                            break;

                        case TimeRecordingType.StandardTime:
                            if (!Equals(item.StandardTime, worker.StandardTime))
                            {
                                item.StandardTime = worker.StandardTime;
                            }

                            break;

                        case TimeRecordingType.OverTime:
                            if (!Equals(item.OverTime, worker.OverTime))
                            {
                                item.OverTime = worker.OverTime;
                            }

                            break;

                        case TimeRecordingType.DoubleTime:
                            if (!Equals(item.DoubleTime, worker.DoubleTime))
                            {
                                item.DoubleTime = worker.DoubleTime;
                            }

                            break;
                    }

                    item.PropertyChanged += OnWorkerChanged;

                    // Every other worker is tracked for this category, even one whose value
                    // already matched.
                    TrackWorkerForSaving(item, type);
                }
            }
            // Reset after the whole group, so one answer covers all workers of this edit and the
            // next edit asks again.
            _awaiterForAnswerService.Reset();
        }

        /// <summary>
        /// Looks up the worker's group by package id; a worker with no group on this page is not
        /// validated.
        /// </summary>
        private void ValidateWorkerAndSetTotalHoursInGroup(WorkerViewModel worker)
        {
            var workPackageGroupViewModel = WorkerList.FirstOrDefault(workPackageGroup =>
                workPackageGroup.WorkPackageId.Equals(worker.WorkPackageId));

            if (workPackageGroupViewModel != null)
            {
                ValidateWorkerAndSetTotalHoursInGroup(workPackageGroupViewModel);
            }
        }


        /// <summary>
        /// Adds up every worker's hours into the group total and, while the LEM is editable, checks
        /// each worker's frame against the cached package result.
        /// </summary>
        private void ValidateWorkerAndSetTotalHoursInGroup(WorkPackageTimeSheetViewModel WorkPackageTimeSheetViewModel)
        {
            // decimal keeps the summed fractional hours exact for the comparisons in the
            // validator.
            decimal totalHours = default;

            WorkPackageReadyToSyncValidationResult? workPackageReadyToSyncValidationResult = null;

            if (_lemManager.IsLemReadOnly == false)
            {
                // Read-only LEMs are not validated, so IsValid is left as it was.
                workPackageReadyToSyncValidationResult = _lemReadyToSyncValidationData.GetResultByWorkPackageId(WorkPackageTimeSheetViewModel.WorkPackageId);
            }

            foreach (var worker in WorkPackageTimeSheetViewModel)
            {
                // E.g. 7.5 h standard + 1 h overtime + 0.25 h double time gives 8.75 for this
                // worker.
                var groupTotalHours = (decimal)worker.StandardTime.TotalHours + (decimal)worker.OverTime.TotalHours + (decimal)worker.DoubleTime.TotalHours;
                totalHours += groupTotalHours;

                if (workPackageReadyToSyncValidationResult != null)
                {
                    var workerReadyToSyncValidationResult =
                        workPackageReadyToSyncValidationResult.WorkerReadyToSyncValidationResults.SingleOrDefault(x => x.WorkerHourId == worker.WorkerHoursId);

                    // A worker with no entry yet gets a new one added to the cached list, so later
                    // checks find it.
                    if (workerReadyToSyncValidationResult == null)
                    {
                        workerReadyToSyncValidationResult = new WorkerReadyToSyncValidationResult(worker.WorkerHoursId);
                        workPackageReadyToSyncValidationResult.WorkerReadyToSyncValidationResults
                            .Add(workerReadyToSyncValidationResult);
                    }

                    workerReadyToSyncValidationResult =
                        _lemReadyToSyncValidator.CheckTimeFrame(workerReadyToSyncValidationResult,
                            worker.TimeFrom,
                            worker.TimeTo,
                            groupTotalHours);

                    // The worker's flag follows the result returned by CheckTimeFrame for that
                    // worker's frame and total.
                    worker.IsValid = workerReadyToSyncValidationResult.IsReadyToSync;
                }
            }

            WorkPackageTimeSheetViewModel.TotalHours = totalHours;

            // The package-level hours check runs on the summed total only once all workers have
            // been added.
            if (workPackageReadyToSyncValidationResult != null)
            {
                workPackageReadyToSyncValidationResult = _lemReadyToSyncValidator
                    .CheckHours(workPackageReadyToSyncValidationResult, totalHours);
            }
        }

        /// <summary>
        /// The group key is the work package id; the scaffold and work type labels come from the
        /// group's first row.
        /// </summary>
        private WorkPackageTimeSheetViewModel CreateWorkPackageTimeSheetViewModel(
            IGrouping<string, WorkPackageListItemDto> workPackageDtoGroup)
        {
            var workerViewModelList = CreateWorkerViewModelList(workPackageDtoGroup);

            var sliderGroupViewModel = new WorkPackageTimeSheetViewModel(
                workPackageDtoGroup.Key,
                workerViewModelList,
                _appDataContainer)
            {
                ScaffoldLabel = GetScaffoldLabel(workPackageDtoGroup),
                WorkTypeLabel = GetWorkTypeLabel(workPackageDtoGroup)
            };

            return sliderGroupViewModel;
        }

        /// <summary>
        /// Must run after the labels are set, because the allocated flag and the display text
        /// depend on them.
        /// </summary>
        void FillWorkPackageGroupProperties(WorkPackageTimeSheetViewModel WorkPackageTimeSheetViewModel)
        {
            WorkPackageTimeSheetViewModel.IsScaffoldAllocated =
                !string.IsNullOrEmpty(WorkPackageTimeSheetViewModel.ScaffoldLabel);
            // E.g. work type "Insulation" with scaffold "A-12" shows "Insulation - A-12"; without
            // a scaffold only the work type is shown, or "" when that is null.
            WorkPackageTimeSheetViewModel.LabelToDisplay = WorkPackageTimeSheetViewModel.IsScaffoldAllocated
                ? $"{WorkPackageTimeSheetViewModel.WorkTypeLabel} - {WorkPackageTimeSheetViewModel.ScaffoldLabel}"
                : WorkPackageTimeSheetViewModel.WorkTypeLabel ?? "";
            // Packages that are not local-only count as prepared; a local-only package takes its
            // flag from the LEM validation result, if there is one, and expects exactly one entry
            // for its id.
            WorkPackageTimeSheetViewModel.IsPreparedToSync =
                !WorkPackageTimeSheetViewModel.IsLocalOnly ||
                _lemReadyToSyncValidationResult?.WorkPackageReadyToSyncValidationResults.Single(x =>
                    x.WorkPackageId == WorkPackageTimeSheetViewModel.WorkPackageId).IsReadyToSync == true;
        }

        string GetScaffoldLabel(IGrouping<string, WorkPackageListItemDto> workPackageDtoGroup)
        {
            // Groups made by GroupBy always have a row, so the first row supplies the label; the
            // Any check returns empty text for an empty sequence.
            return workPackageDtoGroup.Any() ? workPackageDtoGroup.First().Scaffold : string.Empty;
        }

        string GetWorkTypeLabel(IGrouping<string, WorkPackageListItemDto> workPackageDtoGroup)
        {
            // Same rule as the scaffold label, using the first row's work type.
            return workPackageDtoGroup.Any() ? workPackageDtoGroup.First().WorkType : string.Empty;
        }

        private List<WorkerViewModel> CreateWorkerViewModelList(
            IGrouping<string, WorkPackageListItemDto> workPackageGroup)
        {
            var workerHourViewModelList = new List<WorkerViewModel>();

            foreach (var workerDto in workPackageGroup)
            {
                // Rows without a person id are skipped, so CreateWorkerViewModel's own check is
                // not reached from this path.
                if (string.IsNullOrEmpty(workerDto.PersonId))
                {
                    continue;
                }

                var workerViewModel = CreateWorkerViewModel(workerDto);
                workerHourViewModelList.Add(workerViewModel);
            }

            return workerHourViewModelList;
        }

        private WorkerViewModel CreateWorkerViewModel(WorkPackageListItemDto workerDto)
        {
            // A worker needs a person id, because SetTimeInGroup compares workers by Id.
            if (string.IsNullOrEmpty(workerDto.PersonId))
            {
                throw new ArgumentException("WorkPackageListItemDto workerDto - PersonId is null or empty");
            }

            // Start and end times arrive as seconds, e.g. 27000 becomes 07:30, and null stays
            // null; the three hour values are converted with ToTimeSpan.
            var workerViewModel =
                new WorkerViewModel(_messagingHelper)
                {
                    Id = workerDto.PersonId,
                    WorkerHoursId = workerDto.WorkerHoursId,
                    WorkPackageId = workerDto.WorkPackageId,
                    FirstName = workerDto.WorkerFirstName,
                    LastName = workerDto.WorkerLastName,
                    StandardTime = workerDto.StandardHours.ToTimeSpan(),
                    OverTime = workerDto.Overtime.ToTimeSpan(),
                    DoubleTime = workerDto.DoubleTime.ToTimeSpan(),
                    TimeFrom = workerDto.TimeFrom == null
                        ? (TimeSpan?)null
                        : TimeSpan.FromSeconds(workerDto.TimeFrom.Value),
                    TimeTo = workerDto.TimeTo == null ? (TimeSpan?)null : TimeSpan.FromSeconds(workerDto.TimeTo.Value),
                    IsOutsideTeam = !workerDto.BelongsToLemTeam
                };

            // The handler stays attached for the life of the worker, except while UpdateWorker or
            // SetTimeInGroup remove it for a moment.
            workerViewModel.PropertyChanged += OnWorkerChanged;

            return workerViewModel;
        }

        /// <summary>
        /// Decides the starting slider state: an empty group counts as connected, otherwise the
        /// sliders are connected only when all workers share standard, overtime and double time.
        /// </summary>
        private void SetSliderConnection(WorkPackageTimeSheetViewModel groupViewModel)
        {
            var firstWorker = groupViewModel.FirstOrDefault();

            if (firstWorker == null)
            {
                groupViewModel.AreSlidersDisconnected = false;
                return;
            }

            // Time frames are not compared; e.g. A with 8 h/1 h/0 and B with 8 h/0/0 differ in
            // overtime, so the group starts disconnected.
            var isConnected = groupViewModel.All(x => x.StandardTime == firstWorker.StandardTime) &&
                              groupViewModel.All(x => x.OverTime == firstWorker.OverTime) &&
                              groupViewModel.All(x => x.DoubleTime == firstWorker.DoubleTime);

            groupViewModel.AreSlidersDisconnected = !isConnected;
        }

        #endregion
    }
}
