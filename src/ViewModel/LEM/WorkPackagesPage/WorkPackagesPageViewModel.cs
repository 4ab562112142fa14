/*
 * Drives a page listing the work packages of the current LEM, each as a group of its workers, and
 * launches the per-package pages from it. OnLoading stores the parent time-recording tab and loads
 * the groups; OnUpdate reloads them. Loading fetches list rows, fetches or reuses a ready-to-sync
 * validation result, groups rows by work package, builds group and worker view models, then
 * computes labels, hour totals and sync flags. Toolbar buttons are worked out only when a group's
 * full toolbar is opened, through the group's property-change event. The validation data store is
 * shared with the validator and is updated as groups are validated or deleted.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.LEM.PicturesPage;
using ZalreTia.ViewModel.LEM.PieceWork.PieceWorkListPage;
using ZalreTia.ViewModel.LEM.WorkPackageCrewPage;
using ZalreTia.ViewModel.LEM.WorkPackagePage;
using ZalreTia.ViewModel.Movement.DeliveryMovementPage;
using ZalreTia.ViewModel.Movement.ReturnMovementPage;
using ZalreTia.Interfaces.Consts;
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using System;

namespace ZalreTia.ViewModel.LEM.WorkPackagesPage;

public class WorkPackagesPageViewModel : ViewModelBase, IWorkPackagesPageViewModel, INavigable
{
    #region field-definition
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
    /// Holds jobsite settings and requisitions that the toolbar and movement checks read.
    /// </summary>
    private readonly ZalreTia.Interfaces.Data.IAppDataContainer _data;
    private readonly IWorkPackageManager _workPackageManager;
    private readonly IOperationHelper _operation;
    private readonly ITranslationService _translationService;
    private readonly IMovementDataService _movementDataService;
    private readonly IConstService _consts;
    private readonly IAppDataContainer _appDataContainer;
    private readonly IAwaiterForAnswerService _awaiterForAnswerService;
    private ICommand _editCommand;
    private ICommand _deleteCommand;
    private ICommand _addWorkersCommand;
    private ICommand _newWorkPackageCommand;
    private ICommand _openTimeSheet;
    private ICommand _workerHoursCommand;
    private ICommand _workPackageHoursCommand;
    private ICommand _addPicturesCommand;
    private ICommand _pieceWorkCommand;
    private ICommand _fullToolbarCommand;
    private ICommand _addReturnCommand;
    private ICommand _addDeliveryCommand;
    private ICommand _syncBreakingsCommand;
    private ICommand _workerValidationCommand;
    private ObservableCollection<WorkPackageGroupViewModel> _workPackageGroupList;
    private ScrollToItem _scrollToItem;
    /// <summary>
    /// LEM-wide validation result from the last load; FillWorkPackageGroupProperties reads its
    /// per-package entries.
    /// </summary>
    private LemReadyToSyncValidationResult _lemReadyToSyncValidationResult;
    /// <summary>
    /// Parent tab set in OnLoading; loading, deleting and validation read its IsReadOnly and update
    /// its loading and signature-tab state, so OnLoading must run before the other public methods.
    /// </summary>
    private TimeRecordingTabPageViewModel _timeRecordingTabPageViewModel;
    #endregion


    #region constructors, destructors
    public WorkPackagesPageViewModel(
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
        IAwaiterForAnswerService awaiterForAnswerService) : base(loggerManager)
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
    }
    #endregion


    #region properties
    public ObservableCollection<WorkPackageGroupViewModel> WorkPackageGroupList
    {
        // The getter creates an empty collection when none is set, so it never returns null and
        // IsNotFilled can always read Count.
        get => _workPackageGroupList ?? (_workPackageGroupList = new ObservableCollection<WorkPackageGroupViewModel>());
        set => SetProperty(ref _workPackageGroupList, value);
    }

    /// <summary>
    /// Computed on each read from the current list; a package group with no workers still counts,
    /// so this is true only when the LEM has no work packages at all.
    /// </summary>
    public bool IsNotFilled => WorkPackageGroupList.Count == 0;

    public ScrollToItem ScrollToItem
    {
        get => _scrollToItem;
        set => SetProperty(ref _scrollToItem, value);
    }

    #endregion


    #region commands

    /// <summary>
    /// Each command is created on first access and cached in its field, so bindings get the same
    /// instance each time.
    /// </summary>
    public ICommand EditCommand => _editCommand ?? (_editCommand = _commandFactory.CreateCommand<string>(
        (workPackageId) => _operation.UserActionAsync(async () =>
        {
            // Navigation passes the package through the work package manager's current id, so it
            // is set before the push.
            _workPackageManager.SetCurrentId(workPackageId);
            await _navigationService.PushViewAsync(typeof(WorkPackagePageViewModel), true);
        })));

    public ICommand AddWorkersCommand => _addWorkersCommand
        ?? (_addWorkersCommand = _commandFactory.CreateCommand<string>(
            (workPackageId) => _operation.UserActionAsync(async () =>
        {
            // Logs the received id before it becomes the current id.
            _loggerManager.InvestigationTempInfo($"workPackageId: {workPackageId}");
            _workPackageManager.SetCurrentId(workPackageId);
            await _navigationService.PushViewAsync(typeof(WorkPackageCrewPageViewModel), true);
        })));

    public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = _commandFactory.CreateCommand<string>(
        (workPackageId) => _operation.UserActionAsync(async () =>
        {
            // Deletion goes ahead only when the confirmation returns true; cancelling leaves the
            // list and data unchanged.
            if (await _popupHelper.ShowConfirmAsync(_translationService.GetText("group:Mobile_TimeRecording;" +
                "key:WorkPackagesPage_Message_Remove_Confirmation"),
                _translationService.GetText("group:Mobile_TimeRecording;key:WorkPackagesPage_Message_Remove_AreYouSureToDeleteWorkPackageAndAllCorrespondingData"),
                _translationService.GetText("group:Mobile_TimeRecording;key:WorkPackagesPage_Message_Remove_OK"),
                _translationService.GetText("group:Mobile_TimeRecording;key:WorkPackagesPage_Message_Remove_Cancel")))
            {
                await DeleteWorkPackageAndRefreshList(workPackageId);
            }
        })));

    public ICommand NewWorkPackageCommand => _newWorkPackageCommand ?? (_newWorkPackageCommand = _commandFactory.CreateCommand(
        () => _operation.UserActionAsync(async () =>
        {
            // Clears the current id before opening the same page EditCommand uses, so that page
            // receives no existing package id.
            _workPackageManager.SetCurrentId(null);
            await _navigationService.PushViewAsync(typeof(WorkPackagePageViewModel), true);
        })));

    public ICommand FullToolbarCommand => _fullToolbarCommand ?? (_fullToolbarCommand = _commandFactory.CreateCommand<string>(
        (workPackageId) => _operation.UserAction(() =>
        {
            // Finds the group by id; an unknown id toggles nothing.
            WorkPackageGroupViewModel currWPGroup = WorkPackageGroupList.FirstOrDefault(x => x.WorkPackageId == workPackageId);
            if (currWPGroup != null)
            {
                // Toggling to visible, when the group reports it, triggers
                // OnWorkPackageGroupPropertyChanged, which fills the toolbar flags.
                currWPGroup.IsFullToolbarVisible = !currWPGroup.IsFullToolbarVisible;
            }
        })));

    public ICommand SyncBreakingsCommand => _syncBreakingsCommand ?? (_syncBreakingsCommand = _commandFactory.CreateCommand<string>(
        (workPackageId) => _operation.UserActionAsync(async () =>
        {
            // The message body lists every open issue stored for this package, built by
            // PrepareSyncBreakingMessage.
            await _popupHelper.ShowMessageAsync(_translationService.GetText("group:Mobile_Main;key:WorkPackagesPage_Message_Title_WorkPackageIssues"), PrepareSyncBreakingMessage(workPackageId), "OK");
        })));

    public ICommand WorkerValidationCommand => _workerValidationCommand ?? (_workerValidationCommand = _commandFactory.CreateCommand<WorkerViewModel>(
        (workerViewModel) => _operation.UserActionAsync(async () =>
        {
            // Adds the three TimeSpan parts before converting to hours, e.g. 8:00 + 1:30 + 0:00
            // gives 9.5 hours for the validator.
            TimeSpan totalTimeSpan = workerViewModel.StandardTime + workerViewModel.OverTime + workerViewModel.DoubleTime;
            WorkerHoursTimeValidateResult validationResult = _lemReadyToSyncValidator.WorkerHoursTimeValidate(workerViewModel.TimeFrom, workerViewModel.TimeTo, (decimal)totalTimeSpan.TotalHours);
            string message = string.Empty;
            // The hh\:mm format shows only the hours and minutes parts, e.g. a difference of 1 h
            // 15 min becomes "01:15"; whole days are not shown.
            string differenceStr = validationResult.Difference.ToString(@"hh\:mm");

            // Each error code picks its own translated template; a code not listed here leaves the
            // message empty, and the popup is still shown.
            switch (validationResult.ErrorCode)
            {
                case WorkerHoursTimeValidateResultCode.TimeFrameExceeded:
                    message = string.Format(_translationService.GetText("group:Mobile_Main;key:WorkPackagesPage_Message_PleaseDecreaseTheWorkingHoursBy{0}"), differenceStr);
                    break;
                case WorkerHoursTimeValidateResultCode.TooManyHours:
                    message = string.Format(_translationService.GetText("group:Mobile_Main;key:WorkPackagesPage_Message_TheTimeFrameExceeds{0}HoursBy{1}"), _consts.TIME_RECORDING_TIME_MAX, differenceStr);
                    break;
                case WorkerHoursTimeValidateResultCode.TotalHoursOverflow:
                    message = string.Format(_translationService.GetText("group:Mobile_Main;key:WorkPackagesPage_Message_WorkerTotalHoursExceeds{0}Hours"), _consts.TIME_RECORDING_WORKER_TOTAL_HOURS_MAX);
                    break;
            }

            await _popupHelper.ShowMessageAsync(_translationService.GetText("group:Mobile_Main;key:WorkPackagesPage_Message_Title_WorkPackageIssues"), message, "OK");
        })));

    public ICommand OpenTimeSheet => _openTimeSheet ?? (_openTimeSheet = _commandFactory.CreateCommand<string>(
        (workPackageId) => _operation.UserActionAsync(async () =>
        {
            // Unlike the other commands, the time sheet gets the package id through a navigation
            // bucket keyed for that page instead of the current id.
            _navigationService.PutToBucketBeforePushTo<WorkPackageTimeSheetPageViewModel>(workPackageId, BucketItem.WorkPackageIdForTimeSheet, this);
            await _navigationService.PushViewAsync(typeof(WorkPackageTimeSheetPageViewModel), true);
        })));

    public ICommand AddReturnCommand => _addReturnCommand ?? (_addReturnCommand = _commandFactory.CreateCommand<string>(
        (workPackageId) => _operation.UserActionAsync(async () =>
        {
            _workPackageManager.SetCurrentId(workPackageId);
            // This push uses the type name as a string, while most other commands pass the Type
            // itself.
            await _navigationService.PushViewAsync(typeof(ReturnMovementPageViewModel).ToString(), true);
        })));

    public ICommand AddDeliveryCommand => _addDeliveryCommand ?? (_addDeliveryCommand = _commandFactory.CreateCommand<string>(
        (workPackageId) => _operation.UserActionAsync(async () =>
        {
            _workPackageManager.SetCurrentId(workPackageId);
            await _navigationService.PushViewAsync(typeof(DeliveryMovementPageViewModel).ToString(), true);
        })));

    public ICommand AddPicturesCommand => _addPicturesCommand ?? (_addPicturesCommand = _commandFactory.CreateCommand<string>(
        (workPackageId) => _operation.UserActionAsync(async () =>
        {
            _workPackageManager.SetCurrentId(workPackageId);
            await _navigationService.PushViewAsync(typeof(PicturesPageViewModel), true);
        })));

    public ICommand PieceWorkCommand => _pieceWorkCommand ?? (_pieceWorkCommand = _commandFactory.CreateCommand<string>(
        (workPackageId) => _operation.UserActionAsync(async () =>
        {
            _workPackageManager.SetCurrentId(workPackageId);
            await _navigationService.PushViewAsync(typeof(PieceWorkListPageViewModel), true);
        })));

    #endregion


    #region methods

    /// <summary>
    /// Runs for every group property change; only the opening of the full toolbar causes work.
    /// </summary>
    private void OnWorkPackageGroupPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        _operation.ExecAsync(async () =>
        {
            WorkPackageGroupViewModel workPackageGroupViewModel = sender as WorkPackageGroupViewModel;

            // Acting only when IsFullToolbarVisible turns true means closing the toolbar queries
            // no movement data.
            if (workPackageGroupViewModel != null && e.PropertyName == nameof(WorkPackageGroupViewModel.IsFullToolbarVisible) && workPackageGroupViewModel.IsFullToolbarVisible)
            {
                await FillWorkPackageToolbarProperties(workPackageGroupViewModel);
            }
        });

    }

    /// <summary>
    /// Saves the tab before loading, because LoadWorkPackageGroups reads and sets the tab's state.
    /// </summary>
    public async Task OnLoading(TimeRecordingTabPageViewModel timeRecordingTabPageViewModel)
    {
        _loggerManager.Start();
        _timeRecordingTabPageViewModel = timeRecordingTabPageViewModel;
        await LoadWorkPackageGroups();
        _loggerManager.End();
    }

    public async Task OnUpdate()
    {
        _loggerManager.Start();
        await LoadWorkPackageGroups();
        // Clears the current id after a reload, so a later action that reads it does not pick up
        // the package from the last command.
        _workPackageManager.SetCurrentId(null);
        _loggerManager.End();
    }

    public async Task DeleteAllWorkPackages()
    {
        // Copies the ids first, because each deletion removes an item from WorkPackageGroupList
        // and the loop must not enumerate the list while it changes.
        List<string> workPackageIds = WorkPackageGroupList.Select(x => x.WorkPackageId).ToList();
        for (int i = 0; i < workPackageIds.Count; i++)
        {
            await DeleteWorkPackageAndRefreshList(workPackageIds[i]);
        }
    }

    /// <summary>
    /// Removes a package from storage, then from the list, the validation store and the
    /// signature-tab state, in that order.
    /// </summary>
    private async Task DeleteWorkPackageAndRefreshList(string workPackageId)
    {
        _loggerManager.Start();
        // The list and validation data change only when the manager reports a successful delete; a
        // failed delete leaves the row on the page.
        if (await _workPackageManager.Delete(workPackageId, true))
        {
            // First throws if the id is not in the list, so the id must come from a displayed
            // group.
            WorkPackageGroupViewModel workPackageGroupViewModel = WorkPackageGroupList.First(x => x.WorkPackageId == workPackageId);
            WorkPackageGroupList.Remove(workPackageGroupViewModel);
            _lemReadyToSyncValidationData.RemoveWorkPackage(workPackageId);
            // The signature tab is re-checked because removing a package can change whether all
            // remaining packages are ready.
            _timeRecordingTabPageViewModel.SetIsSignatureTabEnabled();
        }
        _loggerManager.End();
    }

    private async Task LoadWorkPackageGroups()
    {
        _loggerManager.Start();
        // IsLoading wraps the whole load and is reset at the end of this method.
        _timeRecordingTabPageViewModel.IsLoading = true;
        List<WorkPackageListItemDto> workerHours = await _workPackageManager.GetListItemDtoList(_lemManager.CurrentLemId);

        // A stored result for the LEM is reused; validation runs only when none exists and the tab
        // is editable, so in read-only mode the result can stay null.
        _lemReadyToSyncValidationResult = _lemReadyToSyncValidationData.GetResultByLemId(_lemManager.CurrentLemId);
        if (!_timeRecordingTabPageViewModel.IsReadOnly && _lemReadyToSyncValidationResult == null)
        {
            _lemReadyToSyncValidationResult = await _lemReadyToSyncValidator.ValidateLem(_lemManager.CurrentLemId);
        }

        // Rows are sorted by work package id and grouped, giving one group per package with all
        // its worker rows.
        var groups = workerHours
            .OrderBy(x => x.WorkPackageId)
            .GroupBy(x => x.WorkPackageId);

        List<WorkPackageGroupViewModel> wpListTemp = new List<WorkPackageGroupViewModel>();

        foreach (var group in groups)
        {
            // Inserting each new group at the front reverses the sorted order, e.g. ids A, B, C
            // end up as C, B, A, so the list is in descending id order.
            wpListTemp.Insert(0, CreateWorkPackageGroupViewModel(group));
        }
        // The collection is replaced as a whole through the setter instead of being edited item by
        // item.
        WorkPackageGroupList = new ObservableCollection<WorkPackageGroupViewModel>(wpListTemp);

        // Properties and validation run after the list is assigned, because UpdateIsPreparedToSync
        // looks groups up in WorkPackageGroupList.
        foreach (WorkPackageGroupViewModel wpGroup in WorkPackageGroupList)
        {
            FillWorkPackageGroupProperties(wpGroup);
            ValidateWorkerAndSetTotalHoursInGroup(wpGroup);
        }
        _timeRecordingTabPageViewModel.IsLoading = false;
        _loggerManager.End();
    }

    /// <summary>
    /// Sums each worker's hours into the group total and, when editable, checks each worker's time
    /// frame and then the package's hours against the stored validation result.
    /// </summary>
    private void ValidateWorkerAndSetTotalHoursInGroup(WorkPackageGroupViewModel workPackageGroupViewModel)
    {
        decimal totalHoursInGroup = 0;
        WorkPackageReadyToSyncValidationResult workPackageReadyToSyncValidationResult = null;

        // Read-only pages skip validation, so workers keep their current IsValid and only
        // TotalHours is set.
        if (!_timeRecordingTabPageViewModel.IsReadOnly)
        {
            workPackageReadyToSyncValidationResult = _lemReadyToSyncValidationData.GetResultByWorkPackageId(workPackageGroupViewModel.WorkPackageId);
        }

        foreach (var workerViewModel in workPackageGroupViewModel)
        {
            // Hours are decimals here, e.g. 8 standard + 2 overtime + 0.5 double gives 10.5, which
            // is added to the group total.
            decimal totalTimeFromWorker = workerViewModel.StandardTime + workerViewModel.OverTime + workerViewModel.DoubleTime;
            totalHoursInGroup += totalTimeFromWorker;

            if (workPackageReadyToSyncValidationResult != null)
            {
                // SingleOrDefault throws if two results share the same worker hour id; a missing
                // one is created and added to the shared store so later checks find it.
                WorkerReadyToSyncValidationResult workerReadyToSyncValidationResult = workPackageReadyToSyncValidationResult.WorkerReadyToSyncValidationResults.SingleOrDefault(x => x.WorkerHourId == workerViewModel.WorkerHoursId);
                if (workerReadyToSyncValidationResult == null)
                {
                    workerReadyToSyncValidationResult = new WorkerReadyToSyncValidationResult(workerViewModel.WorkerHoursId);
                    workPackageReadyToSyncValidationResult.WorkerReadyToSyncValidationResults.Add(workerReadyToSyncValidationResult);
                }
                // CheckTimeFrame returns the result to use, and its IsReadyToSync becomes the
                // worker's IsValid flag.
                workerReadyToSyncValidationResult = _lemReadyToSyncValidator.CheckTimeFrame(workerReadyToSyncValidationResult, workerViewModel.TimeFrom, workerViewModel.TimeTo, totalTimeFromWorker);
                workerViewModel.IsValid = workerReadyToSyncValidationResult.IsReadyToSync;
            }
        }
        workPackageGroupViewModel.TotalHours = totalHoursInGroup;

        if (workPackageReadyToSyncValidationResult != null)
        {
            // The package-level hour check needs the finished total, so it runs after the loop;
            // the checked result is passed on to avoid a second lookup.
            workPackageReadyToSyncValidationResult = _lemReadyToSyncValidator.CheckHours(workPackageReadyToSyncValidationResult, totalHoursInGroup);
            UpdateIsPreparedToSync(workPackageGroupViewModel.WorkPackageId, workPackageReadyToSyncValidationResult);
        }
    }

    /// <summary>
    /// Builds the group from the rows of one package, taking labels from its first row and
    /// subscribing to its property changes for the toolbar.
    /// </summary>
    private WorkPackageGroupViewModel CreateWorkPackageGroupViewModel(IGrouping<string, WorkPackageListItemDto> workPackageDtoGroup)
    {
        var worker = CreateWorkerViewModelList(workPackageDtoGroup);
        var wp = new WorkPackageGroupViewModel(workPackageDtoGroup.Key, worker, _appDataContainer)
        {
            ScaffoldLabel = GetScaffoldLabel(workPackageDtoGroup),
            WorkTypeLabel = GetWorkTypeLabel(workPackageDtoGroup),
        };
        // The subscription lets a later toolbar toggle reach OnWorkPackageGroupPropertyChanged.
        wp.GroupPropertyChanged += OnWorkPackageGroupPropertyChanged;
        return wp;
    }

    private void FillWorkPackageGroupProperties(WorkPackageGroupViewModel workPackageGroupViewModel)
    {
        // A package counts as scaffold-allocated when its scaffold label is non-empty.
        workPackageGroupViewModel.IsScaffoldAllocated = !String.IsNullOrEmpty(workPackageGroupViewModel.ScaffoldLabel);
        // Example: work type "Erect" with scaffold "S-12" shows "Erect - S-12"; without a scaffold
        // it shows "Erect", or an empty string when the work type is null.
        workPackageGroupViewModel.LabelToDisplay = !workPackageGroupViewModel.IsScaffoldAllocated ? (workPackageGroupViewModel.WorkTypeLabel ?? "") : ($"{workPackageGroupViewModel.WorkTypeLabel} - {workPackageGroupViewModel.ScaffoldLabel}");
        // Local-only packages take their ready state from the LEM result, where Single requires
        // exactly one entry per package id; other packages are always marked prepared.
        workPackageGroupViewModel.IsPreparedToSync = workPackageGroupViewModel.IsLocalOnly ? _lemReadyToSyncValidationResult.WorkPackageReadyToSyncValidationResults.Single(x => x.WorkPackageId == workPackageGroupViewModel.WorkPackageId).IsReadyToSync : true;
    }

    /// <summary>
    /// Works out which toolbar buttons a group shows from its movement state, its labels and the
    /// user's access rights.
    /// </summary>
    private async Task FillWorkPackageToolbarProperties(WorkPackageGroupViewModel workPackageGroupViewModel)
    {
        string movementType = await GetMovementTypeId(workPackageGroupViewModel.WorkPackageId);
        bool hasMovement = await MovementExists(workPackageGroupViewModel.WorkPackageId);
        bool isNewMovementPossible = await IsNewMovementPossible(workPackageGroupViewModel);
        // && binds tighter than ||, so buttons for an existing delivery or return show for a
        // local-only package with a movement or room for a new one, or on a read-only page when a
        // movement exists.
        bool isDeliveryOrReturnVisible = (workPackageGroupViewModel.IsLocalOnly && (hasMovement || isNewMovementPossible)) || _timeRecordingTabPageViewModel.IsReadOnly && hasMovement;

        // Piecework needs a scaffold, piecework switched on for the jobsite and user access, all
        // three.
        workPackageGroupViewModel.IsPieceworkEnabled = workPackageGroupViewModel.IsScaffoldAllocated && _data.Jobsite.IsPieceworkEnabled && _userManager.HasPieceworkAccess;

        // New-movement buttons show only for local-only packages that can take a new movement, and
        // the movement type decides which of delivery or return appears.
        workPackageGroupViewModel.IsNewDeliveryVisible = workPackageGroupViewModel.IsLocalOnly && isNewMovementPossible && movementType == _consts.MovementType.DELIVERY && _userManager.HasMovementDeliveryAccess;
        workPackageGroupViewModel.IsNewReturnVisible = workPackageGroupViewModel.IsLocalOnly && isNewMovementPossible && movementType == _consts.MovementType.RETURN && _userManager.HasMovementReturnAccess;

        workPackageGroupViewModel.IsDeliveryVisible = isDeliveryOrReturnVisible && movementType == _consts.MovementType.DELIVERY && _userManager.HasMovementDeliveryAccess;
        workPackageGroupViewModel.IsReturnVisible = isDeliveryOrReturnVisible && movementType == _consts.MovementType.RETURN && _userManager.HasMovementReturnAccess;
    }

    /// <summary>
    /// Groups made by GroupBy hold at least one row, so during a load the first row's scaffold is
    /// used and the empty-string branch does not come up.
    /// </summary>
    private string GetScaffoldLabel(IGrouping<string, WorkPackageListItemDto> workPackageDtoGroup)
    {
        if (workPackageDtoGroup.Any())
        {
            return workPackageDtoGroup.First().Scaffold;
        }

        return string.Empty;
    }

    private string GetWorkTypeLabel(IGrouping<string, WorkPackageListItemDto> workPackageDtoGroup)
    {
        if (workPackageDtoGroup.Any())
        {
            return workPackageDtoGroup.First().WorkType;
        }

        return string.Empty;
    }

    /// <summary>
    /// Returns the type of an existing movement for the package, otherwise the default type for the
    /// package's requisition type, or an empty string when the package is not found.
    /// </summary>
    private async Task<string> GetMovementTypeId(string workPackageId)
    {
        _loggerManager.Start();
        MovementModel movement = await _movementDataService.GetByWorkpackageId(workPackageId);
        if (movement != null)
        {
            return movement.MovementTypeId;
        }

        WorkPackageModel wp = await _workPackageManager.Get(workPackageId);
        if (wp == null)
        {
            return String.Empty;
        }

        // When the package's requisition is not in the loaded requisitions, the ?. passes null as
        // the requisition type to the default lookup.
        var defaultMovementTypeId = await _movementDataService.GetDefaultMovementTypeId(_data.RequisitionModels.FirstOrDefault(x => x.Id == wp.RequisitionId)?.RequisitionTypeId);
        _loggerManager.End();
        return defaultMovementTypeId;
    }

    /// <summary>
    /// A new movement is possible only when the user has material access, no movement exists yet, a
    /// scaffold is allocated, the package has a requisition and that requisition yields a default
    /// movement type; the cheapest checks come first and each failure returns false.
    /// </summary>
    private async Task<bool> IsNewMovementPossible(WorkPackageGroupViewModel workPackageGroupViewModel)
    {
        _loggerManager.Start();

        if (!_userManager.HasMaterialAccess)
        {
            _loggerManager.End();
            return false;
        }

        MovementModel movement = await _movementDataService.GetByWorkpackageId(workPackageGroupViewModel.WorkPackageId);
        if (movement != null)
        {
            _loggerManager.End();
            return false;
        }

        if (String.IsNullOrEmpty(workPackageGroupViewModel.ScaffoldLabel))
        {
            _loggerManager.End();
            return false;
        }

        WorkPackageModel wp = await _workPackageManager.Get(workPackageGroupViewModel.WorkPackageId);
        // Stops when the package has no requisition id, since the default movement type is derived
        // from the requisition.
        if (String.IsNullOrEmpty(wp.RequisitionId))
        {
            _loggerManager.End();
            return false;
        }

        var defaultMovementTypeId = await _movementDataService.GetDefaultMovementTypeId(_data.RequisitionModels.FirstOrDefault(x => x.Id == wp.RequisitionId)?.RequisitionTypeId);
        if (String.IsNullOrEmpty(defaultMovementTypeId))
        {
            _loggerManager.End();
            return false;
        }
        _loggerManager.End();
        return true;
    }

    private async Task<bool> MovementExists(string workPackageId)
    {
        _loggerManager.Start();
        MovementModel movement = await _movementDataService.GetByWorkpackageId(workPackageId);
        _loggerManager.End();
        return movement != null;
    }

    /// <summary>
    /// Rows without a person id are left out, so a package whose rows carry no worker still becomes
    /// a group, just with an empty worker list.
    /// </summary>
    private List<WorkerReadOnlyViewModel> CreateWorkerViewModelList(IGrouping<string, WorkPackageListItemDto> workPackageGroup)
    {
        var list = new List<WorkerReadOnlyViewModel>();

        foreach (WorkPackageListItemDto workerDto in workPackageGroup)
        {
            if (!String.IsNullOrEmpty(workerDto.PersonId))
            {
                WorkerReadOnlyViewModel workerViewModel = CreateWorkerViewModel(workerDto);
                list.Add(workerViewModel);
            }
        }

        return list;
    }

    private WorkerReadOnlyViewModel CreateWorkerViewModel(WorkPackageListItemDto workerDto)
    {
        // Callers must filter out rows without a person id; such a row is rejected with an
        // ArgumentException.
        if (String.IsNullOrEmpty(workerDto.PersonId))
        {
            throw new ArgumentException($"{nameof(WorkPackageListItemDto)} {nameof(workerDto)} - {nameof(workerDto.PersonId)} is null or empty");
        }

        // Copies one list row into a read-only worker; IsOutsideTeam is the inverse of membership
        // in the LEM team.
        var worker = new WorkerReadOnlyViewModel(_messagingHelper)
        {
            Id = workerDto.PersonId,
            WorkerHoursId = workerDto.WorkerHoursId,
            WorkPackageId = workerDto.WorkPackageId,
            FirstName = workerDto.WorkerFirstName,
            LastName = workerDto.WorkerLastName,
            StandardTime = workerDto.StandardHours,
            OverTime = workerDto.Overtime,
            DoubleTime = workerDto.DoubleTime,
            IsOutsideTeam = !workerDto.BelongsToLemTeam,
            TimeFrom = workerDto.TimeFrom is null ? null : TimeSpan.FromSeconds((double)workerDto.TimeFrom),
            TimeTo = workerDto.TimeTo is null ? null : TimeSpan.FromSeconds((double)workerDto.TimeTo),
        };

        return worker;
    }

    /// <summary>
    /// Sets a group's prepared-to-sync flag from a package result, looking the result up in the
    /// shared store when none is passed.
    /// </summary>
    private void UpdateIsPreparedToSync(string workPackageId, WorkPackageReadyToSyncValidationResult workPackageResult = null)
    {
        if (workPackageResult == null)
        {
            workPackageResult = _lemReadyToSyncValidationData.GetResultByWorkPackageId(workPackageId);
        }

        // Single throws if the package is not in the list or appears twice, so the list must
        // already hold the loaded groups.
        WorkPackageGroupViewModel workPackageGroup = WorkPackageGroupList.Single(x => x.WorkPackageId == workPackageId);
        // The signature tab is re-checked only when the flag actually changes, so repeated updates
        // with the same value do no further work.
        if (workPackageGroup.IsPreparedToSync != workPackageResult.IsReadyToSync)
        {
            workPackageGroup.IsPreparedToSync = workPackageResult.IsReadyToSync;
            _timeRecordingTabPageViewModel.SetIsSignatureTabEnabled();
        }
    }

    /// <summary>
    /// Joins one translated line per open issue for the package, in a fixed order: worker hours,
    /// unfilled hours, movement, piecework.
    /// </summary>
    private string PrepareSyncBreakingMessage(string workPackageId)
    {
        string message = string.Empty;
        WorkPackageReadyToSyncValidationResult workPackageResult = _lemReadyToSyncValidationData.GetResultByWorkPackageId(workPackageId);
        // The local function reads the captured message and adds a blank line only after existing
        // text, so the first issue has no leading break.
        void AddNewLineIfNeeded()
        {
            if (!string.IsNullOrEmpty(message))
            {
                message += Environment.NewLine;
                message += Environment.NewLine;
            }
        }

        // A single worker-hours line covers every worker with any of the three problems, without
        // naming the workers.
        if (workPackageResult.WorkerReadyToSyncValidationResults.Any(x => x.TimeFrameExceeded || x.TotalHoursOverflow || x.TooManyHours))
        {
            AddNewLineIfNeeded();
            message += _translationService.GetText("group:Mobile_Main;key:WorkPackagesPage_Message_WorkerHoursProblemCheckTheListOfWorkers");
        }
        if (!workPackageResult.HoursAreFilled)
        {
            AddNewLineIfNeeded();
            message += _translationService.GetText("group:Mobile_Main;key:WorkPackagesPage_Message_HoursAreNotFilled");
        }
        if (workPackageResult.IsMovementReadyToSync == false)
        {
            AddNewLineIfNeeded();
            message += _translationService.GetText("group:Mobile_Main;key:WorkPackagesPage_Message_MovementIsNotReadyToSync");
        }
        if (workPackageResult.IsPieceworkSigned == false)
        {
            AddNewLineIfNeeded();
            message += _translationService.GetText("group:Mobile_Main;key:WorkPackagesPage_Message_PieceworkIsNotSigned");
        }

        return message;
    }

    public void PageModeChanged()
    {
    }
    #endregion
}
