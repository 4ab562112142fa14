/*
 * Drives a form page for creating, editing or viewing a work package. A set of per-control logic
 * objects supplies each control's items, selected item, value and visibility, enabled and
 * mandatory flags, all read from a WorkPackagePageState snapshot built out of the page's backing
 * fields. On the first load, the persistence logic supplies an initial state and LoadAllProperties
 * fills every control. After that, unfocus, clear, slider and barcode events call
 * UpdateAllProperties, which compares the changed field with the last stored snapshot and
 * refreshes the controls only when its Id or value differs. Done validates the selections, asks
 * before removing linked pictures, movements or piecework that no longer fit, saves through the
 * persistence logic and navigates back. The snapshot in _previousWorkPackagePageState must be set
 * before any refresh with a source other than NotSet, because change detection dereferences it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.BarcodeScan;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage;

/// <summary>
/// Holds one selected value, one source list and one set of visibility, enabled and mandatory flags
/// per form control. The flags are recomputed together from the control logic objects rather than
/// updated one at a time by each event.
/// </summary>
public class WorkPackagePageViewModel : FormPageViewModel
{
    /// <summary>
    /// Backing list for Scaffolds; the SelectedScaffolds property reads and writes this same field.
    /// </summary>
    private List<DropDownViewModel> _scaffolds;
    private List<DropDownViewModel> _selectedScaffolds;
    /// <summary>
    /// Each command field stays null until its public command property first creates the command
    /// and caches it here.
    /// </summary>
    private ICommand _clearCostCode1Command;
    private ICommand _clearCostCode2Command;
    private ICommand _clearCostCode3Command;
    private ICommand _clearScaffoldCommand;
    private ICommand _clearAreaCommand;
    private ICommand _clearProjectCommand;
    private ICommand _clearRequisitionCommand;
    private ICommand _clearWorktypeCommand;
    private ICommand _clearScaffoldStatusCommand;
    /// <summary>
    /// Read only at save time and passed to the persistence logic; AddWorkersAutomaticallyCommand
    /// flips it.
    /// </summary>
    private bool _addWorkersAutomatically;
    private ICommand _addWorkersAutomaticallyCommand;
    private ICommand _doneCommand;
    private ICommand _barcodeScanCommand;
    private ICommand _unfocusedScaffoldCommand;
    private ICommand _unfocusedRequisitionCommand;
    private ICommand _unfocusedWorkTypeCommand;
    private ICommand _unfocusedProjectCommand;
    private ICommand _unfocusedAreaCommand;
    private ICommand _unfocusedCostCode1Command;
    private ICommand _unfocusedCostCode2Command;
    private ICommand _unfocusedCostCode3Command;
    private ICommand _unfocusedScaffoldStatusCommand;
    private ICommand _completionDragCompletedCommand;
    /// <summary>
    /// Supplies the current work package and its id, and the minimum and maximum completion checked
    /// in Validate.
    /// </summary>
    private readonly IWorkPackageManager _workPackageManager;
    private readonly IImageStorageService _imageStorageService;
    private readonly IMovementDataService _movementDataService;
    private readonly IPieceworkDataService _pieceworkDataService;
    /// <summary>
    /// Receives the LEM id and the new work package id after a save in New mode.
    /// </summary>
    private readonly ILemReadyToSyncValidationData _lemReadyToSyncValidationData;
    private readonly ILemManager _lemManager;
    /// <summary>
    /// Prepares the initial page state, reports whether the work package is new and whether storage
    /// is local only, and performs the save.
    /// </summary>
    private readonly IWorkPackagePersistenceLogic _persistenceLogic;
    private readonly IDataRetentionHelper _dataRetention;
    /// <summary>
    /// Source of the jobsite settings, the requisition models and the default movement types used
    /// by this page.
    /// </summary>
    private readonly IAppDataContainer _data;
    /// <summary>
    /// Turns a page state into the scaffold model handed to the persistence logic on save.
    /// </summary>
    private readonly IWorkPackageViewLogicHelper _logicHelper;

    /// <summary>
    /// One logic object per control. Each computes that control's list, selection, value or flags
    /// from a page state, so the form's dependency rules are evaluated there and only copied into
    /// properties here.
    /// </summary>
    private readonly IScaffoldControlViewLogic _scaffoldLogic;
    private readonly IRequisitionControlViewLogic _requisitionLogic;
    private readonly IWorktypeControlViewLogic _workTypeLogic;
    private readonly IProjectControlViewLogic _projectLogic;
    private readonly IAreaControlViewLogic _areaLogic;
    private readonly ICostCode1ControlViewLogic _costCode1Logic;
    private readonly ICostCode2ControlViewLogic _costCode2Logic;
    private readonly ICostCode3ControlViewLogic _costCode3Logic;
    private readonly IScaffoldStatusControlViewLogic _scaffoldStatusLogic;
    private readonly ICompletionControlViewLogic _completionLogic;
    private readonly ICommentControlViewLogic _commentLogic;
    private readonly IRequisitionCommentControlViewLogic _requisitionCommentLogic;
    private readonly IAppSettingsHelper _appSettingsHelper;
    private readonly ILemSignatureStorageService _lemSignatureStorageService;
    private readonly IPermissionService _permissionService;
    /// <summary>
    /// After a movement is deleted in edit mode, asked to check that work package's movement again.
    /// </summary>
    private readonly ILemReadyToSyncValidator _lemReadyToSyncValidator;

    private string _costCode1Label;
    private string _costCode2Label;
    private string _costCode3Label;
    private DropDownViewModel _selectedScaffold;
    private RequisitionViewModel _selectedRequisition;
    private PairViewModel _selectedWorktype;
    private PairViewModel _selectedProject;
    private AreaViewModel _selectedArea;
    private CostCodeViewModel _selectedCostCode1;
    private CostCodeViewModel _selectedCostCode2;
    private CostCodeViewModel _selectedCostCode3;
    private ScaffoldStatusViewModel _selectedScaffoldStatus;
    /// <summary>
    /// Completion value. UpdateSelectedValues writes it through SetProperty, because the Completion
    /// setter assigns without notifying.
    /// </summary>
    private int _completion;
    private string _comment;
    private string _requisitionComment;
    private List<RequisitionViewModel> _requisitions;
    private List<PairViewModel> _workTypes;
    private List<PairViewModel> _projects;
    private List<AreaViewModel> _areas;
    private List<CostCodeViewModel> _costCodes1;
    private List<CostCodeViewModel> _costCodes2;
    private List<CostCodeViewModel> _costCodes3;
    private List<ScaffoldStatusViewModel> _scaffoldStatuses;
    private bool _scaffoldIsVisible;
    private bool _requisitionIsVisible;
    private bool _scaffoldStatusIsVisible;
    private bool _completionIsVisible;
    private bool _workTypeIsVisible;
    private bool _projectIsVisible;
    private bool _areaIsVisible;
    private bool _costCode1IsVisible;
    private bool _costCode2IsVisible;
    private bool _costCode3IsVisible;
    private bool _commentIsVisible;
    private bool _requisitionCommentIsVisible;
    private bool _scaffoldIsEnabled;
    private bool _requisitionIsEnabled;
    private bool _workTypeIsEnabled;
    private bool _projectIsEnabled;
    private bool _costCode1IsEnabled;
    private bool _costCode2IsEnabled;
    private bool _costCode3IsEnabled;
    private bool _scaffoldStatusIsEnabled;
    private bool _completionIsEnabled;
    private bool _areaIsEnabled;
    private bool _commentIsEnabled;
    private bool _scaffoldIsMandatory;
    private bool _requisitionIsMandatory;
    private bool _workTypeIsMandatory;
    private bool _projectIsMandatory;
    private bool _costCode1IsMandatory;
    private bool _costCode2IsMandatory;
    private bool _costCode3IsMandatory;
    private bool _scaffoldStatusIsMandatory;
    private bool _completionIsMandatory;
    private bool _commentIsMandatory;
    private bool _areaIsMandatory;
    private bool _isLoadingData;
    /// <summary>
    /// Date of the current LEM, read in LoadPage and passed both into every page state and into the
    /// completion bound lookups.
    /// </summary>
    private string _currentLemDate;
    /// <summary>
    /// Retention cut-off from the data retention helper, copied into every page state.
    /// </summary>
    private DateTime _minRetentionDate;
    /// <summary>
    /// Percent step of the completion slider. It defaults to 10, which gives
    /// CompletionSliderMaximum 10 until PrepareViewModel reads the jobsite value.
    /// </summary>
    private int _statusProgressInterval = 10;

    /// <summary>
    /// Last refreshed snapshot, used as the baseline for change detection. It is null until the
    /// first LoadPage, and a non-null value makes later LoadPage calls skip initialization.
    /// </summary>
    private WorkPackagePageState _previousWorkPackagePageState;

    /// <summary>
    /// Only stores dependencies; nothing is loaded until LoadPage runs. IsLoadingData starts true
    /// and is cleared once the first initial state is prepared. IsNewMode starts true until the
    /// persistence logic reports IsNew.
    /// </summary>
    public WorkPackagePageViewModel(
        INavigationService navigationService,
        ICommandFactory commandFactory,
        IPopupHelper popupHelper,
        IMessagingHelper messagingHelper,
        IWorkPackageManager workPackageManager,
        ILoggerManager loggerManager,
        IAppDataContainer dataContainer,
        IWorkPackagePersistenceLogic persistenceLogic,
        IScaffoldControlViewLogic scaffoldLogic,
        IRequisitionControlViewLogic requisitionLogic,
        IWorktypeControlViewLogic workTypeLogic,
        IProjectControlViewLogic projectLogic,
        IAreaControlViewLogic areaLogic,
        ICostCode1ControlViewLogic costCode1Logic,
        ICostCode2ControlViewLogic costCode2Logic,
        ICostCode3ControlViewLogic costCode3Logic,
        IScaffoldStatusControlViewLogic scaffoldStatusLogic,
        IWorkPackageViewLogicHelper logicHelper,
        ICompletionControlViewLogic completionLogic,
        ICommentControlViewLogic commentLogic,
        IRequisitionCommentControlViewLogic requisitionCommentLogic,
        IOperationHelper operation,
        IImageStorageService imageStorageService,
        ITranslationService translationService,
        IMovementDataService movementDataService,
        IPieceworkDataService pieceworkDataService,
        ILemReadyToSyncValidationData lemReadyToSyncValidationData,
        ILemManager lemManager,
        IAppSettingsHelper appSettingsHelper,
        ILemSignatureStorageService lemSignatureStorageService,
        IPermissionService permissionService,
        ILemReadyToSyncValidator lemReadyToSyncValidator,
        IDataRetentionHelper dataRetention) : base(
        navigationService,
        commandFactory,
        popupHelper,
        messagingHelper,
        loggerManager,
        translationService,
        operation)
    {
        IsLoadingData = true;
        IsNewMode = true;
        _workPackageManager = workPackageManager;
        _imageStorageService = imageStorageService;
        _movementDataService = movementDataService;
        _pieceworkDataService = pieceworkDataService;
        _lemReadyToSyncValidationData = lemReadyToSyncValidationData;
        _lemManager = lemManager;
        _appSettingsHelper = appSettingsHelper;
        _lemSignatureStorageService = lemSignatureStorageService;
        _permissionService = permissionService;
        _lemReadyToSyncValidator = lemReadyToSyncValidator;
        _data = dataContainer;
        _persistenceLogic = persistenceLogic;
        _scaffoldLogic = scaffoldLogic;
        _requisitionLogic = requisitionLogic;
        _workTypeLogic = workTypeLogic;
        _projectLogic = projectLogic;
        _areaLogic = areaLogic;
        _costCode1Logic = costCode1Logic;
        _costCode2Logic = costCode2Logic;
        _costCode3Logic = costCode3Logic;
        _scaffoldStatusLogic = scaffoldStatusLogic;
        _logicHelper = logicHelper;
        _completionLogic = completionLogic;
        _commentLogic = commentLogic;
        _requisitionCommentLogic = requisitionCommentLogic;
        _dataRetention = dataRetention;
    }

    /// <summary>
    /// Fills every control from one state in a fixed order. Lists come first, since each selection
    /// is looked up in the list just assigned, and flags come last. The LoadPage tag is written
    /// onto the passed object itself, which in LoadPage is the stored baseline, and the baseline is
    /// not replaced afterwards.
    /// </summary>
    private void LoadAllProperties(WorkPackagePageState pageState)
    {
        pageState.WorkPackageChangeSource = WorkPackageChangeSource.LoadPage;

        UpdateCollections(pageState);
        UpdateSelectedValues(pageState);
        UpdateIsVisible(pageState);
        UpdateIsEnabled(pageState);
        UpdateIsMandatory(pageState);
    }

    /// <summary>
    /// Refresh path for user changes. The default NotSet makes IsChangeSourceValueChanged return
    /// false, so a call without a source returns at once.
    /// </summary>
    private void UpdateAllProperties(
        WorkPackageChangeSource workPackageChangeSource = WorkPackageChangeSource.NotSet)
    {
        if (!IsChangeSourceValueChanged(workPackageChangeSource))
        {
            return;
        }

        // This first state still carries the previous selections. The logic objects derive the new
        // lists from it, and the selections are then resolved against those lists.
        var pageState = GetPageState(workPackageChangeSource);
        UpdateCollections(pageState);
        UpdateSelectedValues(pageState);

        // Rebuilt because the selections may just have changed, and the visibility, enabled and
        // mandatory rules must see the new ones. Reusing the first state would compute the flags
        // from the old selections.
        pageState = GetPageState(workPackageChangeSource);
        UpdateIsVisible(pageState);
        UpdateIsEnabled(pageState);
        UpdateIsMandatory(pageState);

        // Stored with NotSet as the new baseline. For example, after scaffold Id 7 is picked and
        // refreshed, unfocusing again with 7 still selected compares equal and does nothing.
        _previousWorkPackagePageState = GetPageState(WorkPackageChangeSource.NotSet);
    }

    /// <summary>
    /// Replaces every source list through the property setters, which go through SetProperty,
    /// rather than writing the fields directly.
    /// </summary>
    private void UpdateCollections(WorkPackagePageState pageState)
    {
        Scaffolds = _scaffoldLogic.GetControlSourceData(pageState);
        Requisitions = _requisitionLogic.GetControlSourceData(pageState);
        WorkTypes = _workTypeLogic.GetControlSourceData(pageState);
        Projects = _projectLogic.GetControlSourceData(pageState);
        Areas = _areaLogic.GetControlSourceData(pageState);
        CostCodes1 = _costCode1Logic.GetControlSourceData(pageState);
        CostCodes2 = _costCode2Logic.GetControlSourceData(pageState);
        CostCodes3 = _costCode3Logic.GetControlSourceData(pageState);
        Statuses = _scaffoldStatusLogic.GetControlSourceData(pageState);
    }

    /// <summary>
    /// Must run after UpdateCollections. Each logic's selected item is resolved with GetItem
    /// against the freshly assigned list, and the cost codes may first append an entry to theirs.
    /// </summary>
    private void UpdateSelectedValues(WorkPackagePageState pageState)
    {
        SelectedScaffold = this.GetItem(_scaffoldLogic.GetControlSelectedItem(pageState), Scaffolds);

        SelectedRequisition = this.GetItem(_requisitionLogic.GetControlSelectedItem(pageState), Requisitions);

        SelectedWorkType = this.GetItem(_workTypeLogic.GetControlSelectedItem(pageState), WorkTypes);

        SelectedProject = this.GetItem(_projectLogic.GetControlSelectedItem(pageState), Projects);

        SelectedArea = this.GetItem(_areaLogic.GetControlSelectedItem(pageState), Areas);

        // Cost codes go through GetCostCodeItem, so that a code returned by
        // GetInactiveCostCodeFromRequisition is added to the list before the selection is
        // resolved.
        SelectedCostCode1 = GetCostCodeItem(pageState, _costCode1Logic, CostCodes1, nameof(CostCodes1));

        SelectedCostCode2 = GetCostCodeItem(pageState, _costCode2Logic, CostCodes2, nameof(CostCodes2));

        SelectedCostCode3 = GetCostCodeItem(pageState, _costCode3Logic, CostCodes3, nameof(CostCodes3));

        SelectedScaffoldStatus = this.GetItem(_scaffoldStatusLogic.GetControlSelectedItem(pageState), Statuses);

        // The Completion setter does not notify, so the field is set through SetProperty with the
        // property name; this way the slider binding learns the new value.
        SetProperty(ref _completion, _completionLogic.GetControlValue(pageState), nameof(Completion));

        // Comment and RequisitionComment are taken from their logic objects, replacing whatever
        // PrepareViewModel seeded before the load.
        Comment = _commentLogic.GetControlValue(pageState);

        RequisitionComment = _requisitionCommentLogic.GetControlValue(pageState);
    }

    /// <summary>
    /// Resolves one cost code selection. When the logic reports a selected code, it also asks for
    /// an inactive code taken from the requisition. A non-null result is appended, and the list
    /// property named by costCodeListPropertyName is replaced by reflection with a new list
    /// instance. A null selection skips the lookup and is passed to GetItem as it is.
    /// </summary>
    private CostCodeViewModel GetCostCodeItem(
        WorkPackagePageState pageState,
        ICostCodeControlViewLogic costCodeViewLogic,
        List<CostCodeViewModel> costCodeDataSource,
        string costCodeListPropertyName)
    {
        var costCodeViewModel = costCodeViewLogic.GetControlSelectedItem(pageState);
        if (costCodeViewModel is not null)
        {
            var inactiveCostCode =
                costCodeViewLogic.GetInactiveCostCodeFromRequisition(pageState, costCodeViewModel.Id, costCodeDataSource);

            if (inactiveCostCode is not null)
            {
                // Appends to the list passed in, which is the instance held by the cost code list
                // property, before a copy is made.
                costCodeDataSource.Add(inactiveCostCode);
                costCodeDataSource = new List<CostCodeViewModel>(costCodeDataSource);
                // The name must match a public property of this class. For any other name
                // GetProperty returns null, and the null-conditional skips the update without
                // error.
                GetType().GetProperty(costCodeListPropertyName)?.SetValue(this, new List<CostCodeViewModel>(costCodeDataSource));
            }
        }

        // Resolved against the local copy, which includes any appended inactive code.
        return this.GetItem(costCodeViewModel, costCodeDataSource);
    }

    /// <summary>
    /// Refreshes only the scaffold, requisition, scaffold status, completion and requisition
    /// comment visibility. The other visibility properties are not set by this method.
    /// </summary>
    private void UpdateIsVisible(WorkPackagePageState pageState)
    {
        ScaffoldIsVisible = _scaffoldLogic.GetControlIsVisible(pageState);
        RequisitionIsVisible = _requisitionLogic.GetControlIsVisible(pageState);
        ScaffoldStatusIsVisible = _scaffoldStatusLogic.GetControlIsVisible(pageState);
        CompletionIsVisible = _completionLogic.GetControlIsVisible(pageState);
        RequisitionCommentIsVisible = _requisitionCommentLogic.GetControlIsVisible(pageState);
    }

    /// <summary>
    /// Enabled flags come straight from each logic object. Validate reads the cost code ones to
    /// choose the wording of a missing-value message.
    /// </summary>
    private void UpdateIsEnabled(WorkPackagePageState pageState)
    {
        ScaffoldIsEnabled = _scaffoldLogic.GetControlIsEnabled(pageState);
        RequisitionIsEnabled = _requisitionLogic.GetControlIsEnabled(pageState);
        WorkTypeIsEnabled = _workTypeLogic.GetControlIsEnabled(pageState);
        ProjectIsEnabled = _projectLogic.GetControlIsEnabled(pageState);
        AreaIsEnabled = _areaLogic.GetControlIsEnabled(pageState);
        CostCode1IsEnabled = _costCode1Logic.GetControlIsEnabled(pageState);
        CostCode2IsEnabled = _costCode2Logic.GetControlIsEnabled(pageState);
        CostCode3IsEnabled = _costCode3Logic.GetControlIsEnabled(pageState);
        ScaffoldStatusIsEnabled = _scaffoldStatusLogic.GetControlIsEnabled(pageState);
        CompletionIsEnabled = _completionLogic.GetControlIsEnabled(pageState);
        CommentIsEnabled = _commentLogic.GetControlIsEnabled(pageState);
    }

    /// <summary>
    /// Every mandatory flag stays false while IsDirty is false, so a freshly opened form marks no
    /// field as required. For example, if the requisition logic says mandatory but IsDirty is
    /// false, RequisitionIsMandatory is false and Validate skips the requisition check. DoneCommand
    /// sets IsDirty before calling this so Validate sees the logic's answer.
    /// </summary>
    private void UpdateIsMandatory(WorkPackagePageState pageState)
    {
        ScaffoldIsMandatory = IsDirty && _scaffoldLogic.GetControlIsMandatory(pageState);
        RequisitionIsMandatory = IsDirty && _requisitionLogic.GetControlIsMandatory(pageState);
        WorkTypeIsMandatory = IsDirty && _workTypeLogic.GetControlIsMandatory(pageState);
        ProjectIsMandatory = IsDirty && _projectLogic.GetControlIsMandatory(pageState);
        CostCode1IsMandatory = IsDirty && _costCode1Logic.GetControlIsMandatory(pageState);
        CostCode2IsMandatory = IsDirty && _costCode2Logic.GetControlIsMandatory(pageState);
        CostCode3IsMandatory = IsDirty && _costCode3Logic.GetControlIsMandatory(pageState);
        ScaffoldStatusIsMandatory = IsDirty && _scaffoldStatusLogic.GetControlIsMandatory(pageState);
        CompletionIsMandatory = IsDirty && _completionLogic.GetControlIsMandatory(pageState);
    }

    #region Properties

    /// <summary>
    /// Each list getter creates and stores an empty list when its field is null, so bindings never
    /// receive null. GetPageState reads the fields instead, so it can still pass null before first
    /// access.
    /// </summary>
    public List<DropDownViewModel> Scaffolds
    {
        get => _scaffolds ?? (_scaffolds = new List<DropDownViewModel>());
        private set => SetProperty(ref _scaffolds, value);
    }

    /// <summary>
    /// Shares _scaffolds with Scaffolds and announces the change under the SelectedScaffolds name.
    /// </summary>
    public List<DropDownViewModel> SelectedScaffolds
    {
        get => _scaffolds ?? (_scaffolds = new List<DropDownViewModel>());
        private set => SetProperty(ref _scaffolds, value, "SelectedScaffolds");
    }

    public List<RequisitionViewModel> Requisitions
    {
        get => _requisitions ?? (_requisitions = new List<RequisitionViewModel>());
        private set => SetProperty(ref _requisitions, value);
    }

    public List<PairViewModel> WorkTypes
    {
        get => _workTypes ?? (_workTypes = new List<PairViewModel>());
        private set => SetProperty(ref _workTypes, value);
    }

    public List<PairViewModel> Projects
    {
        get => _projects ?? (_projects = new List<PairViewModel>());
        private set => SetProperty(ref _projects, value);
    }

    public List<AreaViewModel> Areas
    {
        get => _areas ?? (_areas = new List<AreaViewModel>());
        private set => SetProperty(ref _areas, value);
    }

    public List<CostCodeViewModel> CostCodes1
    {
        get => _costCodes1 ?? (_costCodes1 = new List<CostCodeViewModel>());
        private set => SetProperty(ref _costCodes1, value);
    }

    public List<CostCodeViewModel> CostCodes2
    {
        get => _costCodes2 ?? (_costCodes2 = new List<CostCodeViewModel>());
        private set => SetProperty(ref _costCodes2, value);
    }

    public List<CostCodeViewModel> CostCodes3
    {
        get => _costCodes3 ?? (_costCodes3 = new List<CostCodeViewModel>());
        private set => SetProperty(ref _costCodes3, value);
    }

    public List<ScaffoldStatusViewModel> Statuses
    {
        get => _scaffoldStatuses ?? (_scaffoldStatuses = new List<ScaffoldStatusViewModel>());
        private set => SetProperty(ref _scaffoldStatuses, value);
    }

    public DropDownViewModel SelectedScaffold
    {
        get => _selectedScaffold;

        set => SetProperty(ref _selectedScaffold, value);
    }

    public RequisitionViewModel SelectedRequisition
    {
        get => _selectedRequisition;

        set => SetProperty(ref _selectedRequisition, value);
    }

    public PairViewModel SelectedWorkType
    {
        get => _selectedWorktype;

        set => SetProperty(ref _selectedWorktype, value);
    }

    public PairViewModel SelectedProject
    {
        get => _selectedProject;

        set => SetProperty(ref _selectedProject, value);
    }

    public AreaViewModel SelectedArea
    {
        get => _selectedArea;

        set => SetProperty(ref _selectedArea, value);
    }

    public ScaffoldStatusViewModel SelectedScaffoldStatus
    {
        get => _selectedScaffoldStatus;

        set => SetProperty(ref _selectedScaffoldStatus, value);
    }

    /// <summary>
    /// Setting the interval also announces CompletionSliderMaximum, which is derived from it.
    /// </summary>
    public int StatusProgressInterval
    {
        get => _statusProgressInterval;
        set
        {
            SetProperty(ref _statusProgressInterval, value);
            OnPropertyChanged(nameof(CompletionSliderMaximum));
        }
    }

    public string CostCode1Label
    {
        get => _costCode1Label;
        set => SetProperty(ref _costCode1Label, value);
    }

    public CostCodeViewModel SelectedCostCode1
    {
        get => _selectedCostCode1;

        set => SetProperty(ref _selectedCostCode1, value);
    }

    public string CostCode2Label
    {
        get => _costCode2Label;
        set => SetProperty(ref _costCode2Label, value);
    }

    public CostCodeViewModel SelectedCostCode2
    {
        get => _selectedCostCode2;

        set => SetProperty(ref _selectedCostCode2, value);
    }

    public string CostCode3Label
    {
        get => _costCode3Label;
        set => SetProperty(ref _costCode3Label, value);
    }

    public CostCodeViewModel SelectedCostCode3
    {
        get => _selectedCostCode3;

        set => SetProperty(ref _selectedCostCode3, value);
    }

    /// <summary>
    /// Assigns without raising a change notification. UpdateSelectedValues notifies through
    /// SetProperty on the field, and ClearAllSelectedValues resets the value to 0 through this
    /// setter.
    /// </summary>
    public int Completion
    {
        get => _completion;
        set => _completion = value;
    }

    /// <summary>
    /// Integer division of 100 by the interval: 10 gives 10, 25 gives 4 and 30 gives 3. The
    /// interval must not be 0, since the division would then throw DivideByZeroException.
    /// </summary>
    public int CompletionSliderMaximum => 100 / _statusProgressInterval;

    public string Comment
    {
        get => _comment;

        set => SetProperty(ref _comment, value);
    }

    public string RequisitionComment
    {
        get => _requisitionComment;

        set => SetProperty(ref _requisitionComment, value);
    }

    public bool ScaffoldIsVisible
    {
        get => _scaffoldIsVisible;

        set => SetProperty(ref _scaffoldIsVisible, value);
    }

    public bool RequisitionIsVisible
    {
        get => _requisitionIsVisible;

        set => SetProperty(ref _requisitionIsVisible, value);
    }

    public bool ScaffoldStatusIsVisible
    {
        get => _scaffoldStatusIsVisible;

        set => SetProperty(ref _scaffoldStatusIsVisible, value);
    }

    public bool CompletionIsVisible
    {
        get => _completionIsVisible;

        set => SetProperty(ref _completionIsVisible, value);
    }

    public bool WorkTypeIsVisible
    {
        get => _workTypeIsVisible;

        set => SetProperty(ref _workTypeIsVisible, value);
    }

    public bool ProjectIsVisible
    {
        get => _projectIsVisible;

        set => SetProperty(ref _projectIsVisible, value);
    }

    public bool AreaIsVisible
    {
        get => _areaIsVisible;

        set => SetProperty(ref _areaIsVisible, value);
    }

    public bool CostCode1IsVisible
    {
        get => _costCode1IsVisible;

        set => SetProperty(ref _costCode1IsVisible, value);
    }

    public bool CostCode2IsVisible
    {
        get => _costCode2IsVisible;

        set => SetProperty(ref _costCode2IsVisible, value);
    }

    public bool CostCode3IsVisible
    {
        get => _costCode3IsVisible;

        set => SetProperty(ref _costCode3IsVisible, value);
    }

    public bool CommentIsVisible
    {
        get => _commentIsVisible;

        set => SetProperty(ref _commentIsVisible, value);
    }

    public bool RequisitionCommentIsVisible
    {
        get => _requisitionCommentIsVisible;

        set => SetProperty(ref _requisitionCommentIsVisible, value);
    }

    public bool ScaffoldIsEnabled
    {
        get => _scaffoldIsEnabled;

        set => SetProperty(ref _scaffoldIsEnabled, value);
    }

    public bool RequisitionIsEnabled
    {
        get => _requisitionIsEnabled;

        set => SetProperty(ref _requisitionIsEnabled, value);
    }

    public bool WorkTypeIsEnabled
    {
        get => _workTypeIsEnabled;

        set => SetProperty(ref _workTypeIsEnabled, value);
    }

    public bool ProjectIsEnabled
    {
        get => _projectIsEnabled;

        set => SetProperty(ref _projectIsEnabled, value);
    }

    public bool CostCode1IsEnabled
    {
        get => _costCode1IsEnabled;

        set => SetProperty(ref _costCode1IsEnabled, value);
    }

    public bool CostCode2IsEnabled
    {
        get => _costCode2IsEnabled;

        set => SetProperty(ref _costCode2IsEnabled, value);
    }

    public bool CostCode3IsEnabled
    {
        get => _costCode3IsEnabled;

        set => SetProperty(ref _costCode3IsEnabled, value);
    }

    public bool ScaffoldStatusIsEnabled
    {
        get => _scaffoldStatusIsEnabled;

        set => SetProperty(ref _scaffoldStatusIsEnabled, value);
    }

    public bool CompletionIsEnabled
    {
        get => _completionIsEnabled;

        set => SetProperty(ref _completionIsEnabled, value);
    }

    public bool CommentIsEnabled
    {
        get => _commentIsEnabled;

        set => SetProperty(ref _commentIsEnabled, value);
    }

    public bool AreaIsEnabled
    {
        get => _areaIsEnabled;

        set => SetProperty(ref _areaIsEnabled, value);
    }

    public bool ScaffoldIsMandatory
    {
        get => _scaffoldIsMandatory;

        set => SetProperty(ref _scaffoldIsMandatory, value);
    }

    public bool RequisitionIsMandatory
    {
        get => _requisitionIsMandatory;

        set => SetProperty(ref _requisitionIsMandatory, value);
    }

    public bool WorkTypeIsMandatory
    {
        get => _workTypeIsMandatory;

        set => SetProperty(ref _workTypeIsMandatory, value);
    }

    public bool ProjectIsMandatory
    {
        get => _projectIsMandatory;

        set => SetProperty(ref _projectIsMandatory, value);
    }

    public bool CostCode1IsMandatory
    {
        get => _costCode1IsMandatory;

        set => SetProperty(ref _costCode1IsMandatory, value);
    }

    public bool CostCode2IsMandatory
    {
        get => _costCode2IsMandatory;

        set => SetProperty(ref _costCode2IsMandatory, value);
    }

    public bool CostCode3IsMandatory
    {
        get => _costCode3IsMandatory;

        set => SetProperty(ref _costCode3IsMandatory, value);
    }

    public bool ScaffoldStatusIsMandatory
    {
        get => _scaffoldStatusIsMandatory;

        set => SetProperty(ref _scaffoldStatusIsMandatory, value);
    }

    public bool CompletionIsMandatory
    {
        get => _completionIsMandatory;

        set => SetProperty(ref _completionIsMandatory, value);
    }

    public bool CommentIsMandatory
    {
        get => _commentIsMandatory;

        set => SetProperty(ref _commentIsMandatory, value);
    }

    public bool AreaIsMandatory
    {
        get => _areaIsMandatory;

        set => SetProperty(ref _areaIsMandatory, value);
    }

    /// <summary>
    /// Replaced by the persistence logic's IsNew on the first load and then passed to the base
    /// SetPageMode along with the storage mode.
    /// </summary>
    public bool IsNewMode { get; private set; }

    public bool IsLoadingData
    {
        get => _isLoadingData;
        set => SetProperty(ref _isLoadingData, value);
    }

    public bool AddWorkersAutomatically
    {
        get => _addWorkersAutomatically;
        set => SetProperty(ref _addWorkersAutomatically, value);
    }

    /// <summary>
    /// True only while the work package manager's current id is null or empty.
    /// </summary>
    public bool AutomaticWorkersAddIsPossible => string.IsNullOrEmpty(_workPackageManager.CurrentId);
    #endregion

    #region Commands

    /// <summary>
    /// Each unfocus command is created once and cached. It runs a refresh tagged with its own
    /// field, which does nothing when the value matches the baseline.
    /// </summary>
    public ICommand UnfocusedScaffoldCommand => _unfocusedScaffoldCommand ?? (_unfocusedScaffoldCommand =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() => { UpdateAllProperties(WorkPackageChangeSource.SelectedScaffold); });
        }));

    public ICommand UnfocusedRequisitionCommand => _unfocusedRequisitionCommand ?? (_unfocusedRequisitionCommand =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() => { UpdateAllProperties(WorkPackageChangeSource.SelectedRequisition); });
        }));

    public ICommand UnfocusedWorkTypeCommand => _unfocusedWorkTypeCommand ?? (_unfocusedWorkTypeCommand =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() => { UpdateAllProperties(WorkPackageChangeSource.SelectedWorkType); });
        }));

    public ICommand UnfocusedProjectCommand => _unfocusedProjectCommand ?? (_unfocusedProjectCommand =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() => { UpdateAllProperties(WorkPackageChangeSource.SelectedProject); });
        }));

    public ICommand UnfocusedAreaCommand => _unfocusedAreaCommand ?? (_unfocusedAreaCommand =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() => { UpdateAllProperties(WorkPackageChangeSource.SelectedArea); });
        }));

    /// <summary>
    /// All three cost code unfocus commands pass the same SelectedCostCode source, and that check
    /// compares all three codes at once.
    /// </summary>
    public ICommand UnfocusedCostCode1Command => _unfocusedCostCode1Command ?? (_unfocusedCostCode1Command =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() => { UpdateAllProperties(WorkPackageChangeSource.SelectedCostCode); });
        }));

    public ICommand UnfocusedCostCode2Command => _unfocusedCostCode2Command ?? (_unfocusedCostCode2Command =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() => { UpdateAllProperties(WorkPackageChangeSource.SelectedCostCode); });
        }));

    public ICommand UnfocusedCostCodeCommand => _unfocusedCostCode3Command ?? (_unfocusedCostCode3Command =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() => { UpdateAllProperties(WorkPackageChangeSource.SelectedCostCode); });
        }));

    public ICommand UnfocusedScaffoldStatusCommand => _unfocusedScaffoldStatusCommand ??
        (_unfocusedScaffoldStatusCommand = CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() => { UpdateAllProperties(WorkPackageChangeSource.SelectedScaffoldStatus); });
        }));

    /// <summary>
    /// Flips the flag read at save time; no other state changes.
    /// </summary>
    public ICommand AddWorkersAutomaticallyCommand => _addWorkersAutomaticallyCommand ??
        (_addWorkersAutomaticallyCommand = CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                AddWorkersAutomatically = !AddWorkersAutomatically;
            });
        }));

    /// <summary>
    /// Clears the first cost code without refreshing dependent controls. When nothing is selected,
    /// it only closes the logger scope.
    /// </summary>
    public ICommand ClearCostCode1Command => _clearCostCode1Command ?? (_clearCostCode1Command =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                if (_selectedCostCode1 is null)
                {
                    _loggerManager.End();
                    return;
                }

                SetProperty(ref _selectedCostCode1, null, nameof(SelectedCostCode1));
            });
        }));

    /// <summary>
    /// Same as ClearCostCode1Command, for the second cost code.
    /// </summary>
    public ICommand ClearCostCode2Command => _clearCostCode2Command ?? (_clearCostCode2Command =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                if (_selectedCostCode2 is null)
                {
                    _loggerManager.End();
                    return;
                }

                SetProperty(ref _selectedCostCode2, null, nameof(SelectedCostCode2));
            });
        }));

    /// <summary>
    /// Same as ClearCostCode1Command, for the third cost code.
    /// </summary>
    public ICommand ClearCostCode3Command => _clearCostCode3Command ?? (_clearCostCode3Command =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                if (_selectedCostCode3 is null)
                {
                    _loggerManager.End();
                    return;
                }

                SetProperty(ref _selectedCostCode3, null, nameof(SelectedCostCode3));
            });
        }));

    /// <summary>
    /// Clears the work type and then refreshes with the work type source. The baseline still holds
    /// the old Id, so the change check passes and dependent controls are recomputed.
    /// </summary>
    public ICommand ClearWorktypeCommand => _clearWorktypeCommand ?? (_clearWorktypeCommand =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                if (_selectedWorktype is null)
                {
                    _loggerManager.End();
                    return;
                }

                SetProperty(ref _selectedWorktype, null, nameof(SelectedWorkType));
                UpdateAllProperties(WorkPackageChangeSource.SelectedWorkType);
            });
        }));

    /// <summary>
    /// Clears the area and refreshes in the same way as ClearWorktypeCommand.
    /// </summary>
    public ICommand ClearAreaCommand => _clearAreaCommand ?? (_clearAreaCommand =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                if (_selectedArea is null)
                {
                    _loggerManager.End();
                    return;
                }

                SetProperty(ref _selectedArea, null, nameof(SelectedArea));
                UpdateAllProperties(WorkPackageChangeSource.SelectedArea);
            });
        }));

    /// <summary>
    /// Clears the project and refreshes in the same way as ClearWorktypeCommand.
    /// </summary>
    public ICommand ClearProjectCommand => _clearProjectCommand ?? (_clearProjectCommand =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                if (_selectedProject is null)
                {
                    _loggerManager.End();
                    return;
                }

                SetProperty(ref _selectedProject, null, nameof(SelectedProject));
                UpdateAllProperties(WorkPackageChangeSource.SelectedProject);
            });
        }));

    /// <summary>
    /// Clears the scaffold status and refreshes in the same way as ClearWorktypeCommand.
    /// </summary>
    public ICommand ClearScaffoldStatusCommand => _clearScaffoldStatusCommand ?? (_clearScaffoldStatusCommand =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                if (_selectedScaffoldStatus is null)
                {
                    _loggerManager.End();
                    return;
                }

                SetProperty(ref _selectedScaffoldStatus, null, nameof(SelectedScaffoldStatus));
                UpdateAllProperties(WorkPackageChangeSource.SelectedScaffoldStatus);
            });
        }));

    /// <summary>
    /// Read-only pages navigate back without validating or saving. Otherwise IsDirty is forced true
    /// before the mandatory flags are recomputed, because Validate reads those flags and they stay
    /// false while IsDirty is false.
    /// </summary>
    public ICommand DoneCommand => _doneCommand ?? (_doneCommand =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserActionAsync(async () =>
            {
                if (PageMode == PageMode.ReadOnly)
                {
                    await NavigationService.NavigateBackAsync(true);
                }
                else
                {
                    IsDirty = true;
                    UpdateIsMandatory(GetPageState());
                    await SaveWorkPackageAndGoBackAsync();
                }
            });
        }));

    /// <summary>
    /// Returns without opening the scanner when camera permission is not granted.
    /// </summary>
    public ICommand BarcodeScanCommand => _barcodeScanCommand ?? (_barcodeScanCommand =
        CommandFactory.CreateCommand(() =>
        {
            Operation.UserActionAsync(async () =>
            {
                if (!await _permissionService.CheckCameraPermissionGrantedAsync())
                {
                    _loggerManager.End();
                    return;
                }

                // Subscribes before pushing the scan page so that the scanned label reaches
                // SelectScaffold. SelectScaffold unsubscribes after handling one label, so each
                // scan subscribes again here.
                MessagingHelper.Subscribe<BarcodeScanPageViewModel, string>(
                    this,
                    MessagesTypes.ListItemSelected,
                    SelectScaffold);

                await NavigationService.PushViewAsync(typeof(BarcodeScanPageViewModel));
            });
        }));

    public ICommand CompletionDragCompletedCommand => _completionDragCompletedCommand ?? (_completionDragCompletedCommand =
        CommandFactory.CreateCommand(() =>
        {
            // Refreshes only when Completion differs from the baseline value.
            Operation.UserAction(() => { UpdateAllProperties(WorkPackageChangeSource.Completion); });
        }));

    #endregion

    #region Functions

    public override void OnAppearing()
    {
        _loggerManager.Start();
        Operation.Exec(() => { base.OnAppearing(); });
        _loggerManager.End();
    }

    /// <summary>
    /// Loads this page's state before the base loading step runs.
    /// </summary>
    public override async Task OnLoading()
    {
        _loggerManager.Start();
        await LoadPage();
        await base.OnLoading();
        _loggerManager.End();
    }

    /// <summary>
    /// Detaches OnChanged, which LoadPage attaches on every load, keeping one subscription per
    /// load.
    /// </summary>
    public override void OnDisappearing()
    {
        _loggerManager.Start();
        Operation.Exec(() =>
        {
            PropertyChanged -= OnChanged;
            base.OnDisappearing();
        });
        _loggerManager.End();
    }

    /// <summary>
    /// Stores the current state as the baseline. Because it is then non-null, the next LoadPage
    /// skips initialization and keeps the values the user left.
    /// </summary>
    public override async Task OnUnLoading()
    {
        _loggerManager.Start();
        _previousWorkPackagePageState = GetPageState();
        await base.OnUnLoading();
        _loggerManager.End();
    }

    /// <summary>
    /// Validates first and stops on any failure with nothing saved. Edit mode delegates to
    /// SaveFromEditMode. Any mode other than Edit or New only closes the logger scope, without
    /// saving or navigating.
    /// </summary>
    private async Task SaveWorkPackageAndGoBackAsync()
    {
        _loggerManager.Start();
        var isValid = await Validate();
        if (!isValid)
        {
            _loggerManager.End();
            return;
        }

        // The work package as currently stored. In edit mode its scaffold, movement and piecework
        // are compared with the new selections.
        var workPackage = await _workPackageManager.GetCurrent();

        if (PageMode == PageMode.Edit)
        {
            await SaveFromEditMode(workPackage);
        }
        else if (PageMode == PageMode.New)
        {
            // New mode saves first, then marks the LEM dirty and registers the work package id
            // read after the save.
            await SaveWorkPackage();
            _lemManager.IsLemDirty = true;
            _lemReadyToSyncValidationData.AddNewWorkPackage(_lemManager.CurrentLemId, _workPackageManager.CurrentId);
            await NavigationService.NavigateBackAsync(true);
        }

        _loggerManager.End();
    }

    /// <summary>
    /// Runs up to three confirmations in order and returns without saving at the first cancel. The
    /// prompts cover a changed scaffold with linked pictures, a movement whose type no longer
    /// matches the requisition, and piecework with no scaffold selected.
    /// </summary>
    private async Task SaveFromEditMode(WorkPackageModel workPackage)
    {
        _loggerManager.Start();
        // Example: stored scaffold Id 3, the selection cleared to null, and pictures linked. Since
        // 3 differs from null, the prompt appears.
        if (workPackage.ScaffoldId != SelectedScaffold?.Id && _imageStorageService.IsAnyPictureLinkedToWorkPackage(workPackage.Id))
        {
            var isOk = await PopupHelper.ShowConfirmAsync(
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_RemovePicture_RemovingPictures"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_RemovePicture_ThereArePicturesLinkedToThisWorkPackageAndScaffoldDoYouWantToR"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_RemovePicture_OK"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_RemovePicture_Cancel"));
            if (isOk)
            {
                // Accepting deletes the work package images for the current work package id before
                // the save continues.
                _imageStorageService.DeleteImages(ImageType.WorkPackageImage, _workPackageManager.CurrentId);
            }
            else
            {
                _loggerManager.End();
                return;
            }
        }

        // IsMovementValid accepts a null movement, so this prompt needs an existing movement.
        var movementModel = await _movementDataService.GetByWorkpackageId(workPackage.Id);
        if (!IsMovementValid(movementModel))
        {
            var isOk = await PopupHelper.ShowConfirmAsync(
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_RemoveMovement_RemovingMovement"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_RemoveMovement_MovementWithDifferentRequisitionTypeIsLinked"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_RemoveMovement_OK"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_RemoveMovement_Cancel"));
            if (isOk)
            {
                await _movementDataService.Delete(movementModel.Id, true);
                // After the delete, the ready-to-sync validator checks this work package's
                // movement again.
                await _lemReadyToSyncValidator.CheckMovement(workPackage.Id);
            }
            else
            {
                _loggerManager.End();
                return;
            }
        }

        // Asks only when piecework is linked and no scaffold is selected.
        if (await _pieceworkDataService.GetPieceworkWorkPackage(workPackage.Id) != null && SelectedScaffold == null)
        {
            var isOk = await PopupHelper.ShowConfirmAsync(
                TranslationService.GetText("group:Mobile_Main;key:WorkPackagePage_Message_RemovePiecework_RemovingPiecework"),
                TranslationService.GetText("group:Mobile_Main;key:WorkPackagePage_Message_RemovePiecework_ScaffoldNotSelected"),
                TranslationService.GetText("group:Mobile_Main;key:WorkPackagePage_Message_RemovePiecework_OK"),
                TranslationService.GetText("group:Mobile_Main;key:WorkPackagePage_Message_RemovePiecework_Cancel"));
            if (isOk)
            {
                await _pieceworkDataService.DeletePieceworkWorkPackageByWorkPackageId(workPackage.Id);
            }
            else
            {
                _loggerManager.End();
                return;
            }
        }

        // The work package is saved first, and only then is its movement updated by work package
        // id.
        await SaveWorkPackage();
        await _movementDataService.UpdateMovementWithWorkPackage(workPackage.Id);

        await NavigationService.NavigateBackAsync(true);
        _loggerManager.End();
    }

    /// <summary>
    /// Returns true when there is no movement. With a movement, a missing requisition makes it
    /// invalid. Otherwise the default movement type for the requisition's type is compared with the
    /// movement's type, and no default counts as valid. Example: movement type 4 against default 6
    /// gives false.
    /// </summary>
    private bool IsMovementValid(MovementModel movementModel)
    {
        if (movementModel != null)
        {
            if (SelectedRequisition == null)
            {
                return false;
            }

            // First throws when the selected requisition Id is not among the requisition models,
            // so the selection has to come from that data.
            var requisition = _data.RequisitionModels.First(x => x.Id == SelectedRequisition.Id);
            var movementType = _data.DefaultMovementTypeModels
                .FirstOrDefault(x => x.RequisitionTypeId == requisition?.RequisitionTypeId);

            if (movementType != null && movementModel.MovementTypeId != movementType.MovementTypeId)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Any property change on a page that is not read-only marks the form dirty. This enables the
    /// mandatory flags at the next UpdateIsMandatory.
    /// </summary>
    private void OnChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (PageMode != PageMode.ReadOnly)
        {
            IsDirty = true;
        }
    }

    /// <summary>
    /// Reads the LEM date and the retention date on every load, because every page state carries
    /// both.
    /// </summary>
    protected override async Task LoadPage()
    {
        _loggerManager.Start();
        _currentLemDate = (await _lemManager.GetCurrent()).Date;
        _minRetentionDate = await _dataRetention.GetDataRetentionDate();

        // Only the first load initializes, and its order matters. Init must run before IsNew is
        // read, and the page mode must be set before it is stamped on the initial state. The state
        // becomes the baseline before PrepareViewModel fills the controls from it.
        if (_previousWorkPackagePageState == null)
        {
            await _persistenceLogic.Init();
            IsNewMode = _persistenceLogic.IsNew;
            SetPageMode();
            _previousWorkPackagePageState = await _persistenceLogic.GetInitialPageState();
            _previousWorkPackagePageState.PageMode = PageMode;
            IsLoadingData = false;
            PrepareViewModel(_previousWorkPackagePageState);
        }

        // Attached after initialization, so filling the controls on load does not mark the page
        // dirty.
        PropertyChanged += OnChanged;
        await Task.CompletedTask;
        _loggerManager.End();
    }

    /// <summary>
    /// Any stored signature for the current LEM makes both the page and the LEM read-only and skips
    /// the storage-mode check.
    /// </summary>
    private void SetPageMode()
    {
        if (_lemSignatureStorageService.IsAnySignatureExists(_lemManager.CurrentLemId))
        {
            SetReadOnlyPageMode();
            _lemManager.IsLemReadOnly = true;
            return;
        }

        var storageModeIsLocal = _persistenceLogic.IsLocalOnly;
        // The LEM read-only flag is the negation of the base overload's result, which receives
        // local-only storage and new mode.
        _lemManager.IsLemReadOnly = !SetPageMode(storageModeIsLocal, IsNewMode);
    }

    /// <summary>
    /// Applies jobsite settings, seeds the comments and then fills every control through
    /// LoadAllProperties.
    /// </summary>
    private void PrepareViewModel(WorkPackagePageState startPageState)
    {
        var jobsite = _data.Jobsite;
        // Set on the field rather than the property, so CompletionSliderMaximum is announced here
        // by hand.
        _statusProgressInterval = jobsite.StatusProgressInterval;
        OnPropertyChanged(nameof(CompletionSliderMaximum));
        // The translated default is used only when the jobsite label is null; an empty label is
        // kept as it is.
        CostCode1Label = jobsite.CostCode1Label ?? TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_CostCode1");
        CostCode2Label = jobsite.CostCode2Label ?? TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_CostCode2");
        CostCode3Label = jobsite.CostCode3Label ?? TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_CostCode3");

        Comment = startPageState.WorkDescription;
        RequisitionComment = startPageState.Requisition?.Comment;

        LoadAllProperties(startPageState);
    }

    /// <summary>
    /// Builds a fresh state tagged NotSet from the current fields. The logic helper derives the
    /// scaffold model, and the save receives both together with AddWorkersAutomatically.
    /// </summary>
    private async Task SaveWorkPackage()
    {
        _loggerManager.Start();
        var pageState = GetPageState();
        var scaffold = _logicHelper.GetScaffoldModel(pageState);

        await _persistenceLogic.Save(pageState, scaffold, AddWorkersAutomatically);
        _loggerManager.End();
    }

    /// <summary>
    /// Snapshot of the current form. It reads backing fields rather than getters, so lists not yet
    /// accessed are passed as null instead of empty.
    /// </summary>
    private WorkPackagePageState GetPageState(WorkPackageChangeSource workPackageChangeSource = WorkPackageChangeSource.NotSet)
    {
        return new WorkPackagePageState
        {
            Areas = _areas,
            Requisitions = _requisitions,
            WorkTypes = _workTypes,
            Scaffolds = _scaffolds,
            WorkType = _selectedWorktype,
            Area = _selectedArea,
            Completion = _completion,
            CostCode1 = _selectedCostCode1,
            CostCode2 = _selectedCostCode2,
            CostCode3 = _selectedCostCode3,
            Project = _selectedProject,
            Requisition = _selectedRequisition,
            SelectedScaffold = _selectedScaffold,
            ScaffoldStatus = _selectedScaffoldStatus,
            WorkDescription = _comment,
            PageMode = PageMode,
            WorkPackageChangeSource = workPackageChangeSource,
            LemDate = _currentLemDate,
            MinRetentionDate = _minRetentionDate,
        };
    }

    /// <summary>
    /// Shows a message and returns false at the first failed rule, checked in this order: work
    /// type, requisition, the three cost codes, scaffold status, then the completion bounds and
    /// zero.
    /// </summary>
    public async Task<bool> Validate()
    {
        _loggerManager.Start();
        // Work type is always required, regardless of WorkTypeIsMandatory.
        if (SelectedWorkType?.Id == null)
        {
            await PopupHelper.ShowMessageAsync(
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_Information"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_WorkTypeIsMandatory"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_OK"));
            _loggerManager.End();
            return false;
        }

        if (RequisitionIsMandatory)
        {
            if (SelectedRequisition?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_Information"),
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_RequisitionIsMandatory"),
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_OK"));
                _loggerManager.End();
                return false;
            }
        }

        // For cost codes, the enabled flag chooses between two message wordings in
        // CustomValidationMandatoryMessage.
        if (CostCode1IsMandatory)
        {
            if (SelectedCostCode1?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_Information"),
                    CustomValidationMandatoryMessage(CostCode1Label, CostCode1IsEnabled),
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_OK"));
                _loggerManager.End();
                return false;
            }
        }

        if (CostCode2IsMandatory)
        {
            if (SelectedCostCode2?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_Information"),
                    CustomValidationMandatoryMessage(CostCode2Label, CostCode2IsEnabled),
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_OK"));
                _loggerManager.End();
                return false;
            }
        }

        if (CostCode3IsMandatory)
        {
            if (SelectedCostCode3?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_Information"),
                    CustomValidationMandatoryMessage(CostCode3Label, CostCode3IsEnabled),
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_OK"));
                _loggerManager.End();
                return false;
            }
        }

        if (ScaffoldStatusIsMandatory)
        {
            if (SelectedScaffoldStatus?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_Information"),
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_ScaffoldStatusIsMandatory"),
                    TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_OK"));
                _loggerManager.End();
                return false;
            }
        }

        // Bounds come from the manager for the current work package, scaffold, requisition and LEM
        // date. Each bound applies only while the slider is both visible and enabled.
        var minPossibleCompletion = await _workPackageManager.GetMinPossibleCompletion(
            _workPackageManager?.CurrentId,
            SelectedScaffold?.Id,
            SelectedRequisition?.Id,
            _currentLemDate);

        // Example: minimum 40 and Completion 30. The message ends with " 40%" and validation
        // fails.
        if (Completion < minPossibleCompletion && CompletionIsVisible && CompletionIsEnabled)
        {
            await PopupHelper.ShowMessageAsync(
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_Information"),
                TranslationService.GetText("group:Mobile_Main;key:WorkPackagePage_Message_Validation_CompletionCannotBeLessThan")
                + " " + minPossibleCompletion + "%",
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_OK"));
            _loggerManager.End();
            return false;
        }

        var maxPossibleCompletion = await _workPackageManager.GetMaxPossibleCompletion(
            _workPackageManager?.CurrentId,
            SelectedScaffold?.Id,
            SelectedRequisition?.Id,
            _currentLemDate);

        if (Completion > maxPossibleCompletion && CompletionIsVisible && CompletionIsEnabled)
        {
            await PopupHelper.ShowMessageAsync(
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_Information"),
                TranslationService.GetText("group:Mobile_Main;key:WorkPackagePage_Message_Validation_CompletionCannotBeGreaterThan")
                + " " + maxPossibleCompletion + "%",
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_OK"));
            _loggerManager.End();
            return false;
        }

        // Zero is rejected on its own, even when both bounds allow it.
        if (Completion == 0 && CompletionIsVisible && CompletionIsEnabled)
        {
            await PopupHelper.ShowMessageAsync(
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_Information"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_CompletionCannotBe0"),
                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_Validation_OK"));
            _loggerManager.End();
            return false;
        }

        _loggerManager.End();
        return true;
    }

    /// <summary>
    /// Builds a quoted-field message. For example, a field labelled Zone that is enabled gives the
    /// TheField text, then "Zone" in quotes, then the IsRequired text. A disabled control switches
    /// to the IsRequiredInRequisitionFirst key.
    /// </summary>
    private string CustomValidationMandatoryMessage(string fieldName, bool costCodeIsEnabled)
    {
        var partOfMessageField =
            TranslationService.GetText("group:Mobile_Main;key:WorkPackagePage_Message_Validation_TheField");
        var partOfMessageIsRequired =
            TranslationService.GetText(costCodeIsEnabled ?
                "group:Mobile_Main;key:WorkPackagePage_Message_Validation_IsRequired" :
                "group:Mobile_Main;key:WorkPackagePage_Message_Validation_IsRequiredInRequisitionFirst");

        return $"{partOfMessageField} \"{fieldName}\" {partOfMessageIsRequired}";
    }

    /// <summary>
    /// Handles one barcode result. An empty label skips straight to unsubscribing and changes
    /// nothing.
    /// </summary>
    private void SelectScaffold(object sender, string scaffoldLabel)
    {
        _loggerManager.Start();
        Operation.ExecAsync(async () =>
        {
            if (!string.IsNullOrEmpty(scaffoldLabel))
            {
                // Clears every selection before matching, so an unmatched label still leaves the
                // form cleared.
                ClearAllSelectedValues();

                // Exact, case-sensitive comparison on Label; the first match wins.
                var scaffoldViewModel = Scaffolds.FirstOrDefault(x => x.Label == scaffoldLabel);
                if (scaffoldViewModel != null)
                {
                    IsDirty = true;
                    SelectedScaffold = scaffoldViewModel;
                    UpdateAllProperties(WorkPackageChangeSource.SelectedScaffold);
                }
                else
                {
                    // Shows the scanned label inside the not-found message through the format
                    // placeholder.
                    await PopupHelper.ShowMessageAsync(
                        TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_ScaffoldNotFound_InformationTitle"),
                        string.Format(TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_ScaffoldNotFound_Scaffold{0}NotFound"), scaffoldLabel),
                        TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_ScaffoldNotFound_OK"));
                }
            }

            // Runs whether or not a scaffold matched, ending this subscription.
            MessagingHelper.Unsubscribe<BarcodeScanPageViewModel, string>(this, MessagesTypes.ListItemSelected);
        });
        _loggerManager.End();
    }

    /// <summary>
    /// Resets every selection, the completion and the comment through their properties. The
    /// requisition comment is left as it is.
    /// </summary>
    private void ClearAllSelectedValues()
    {
        SelectedWorkType = null;
        SelectedArea = null;
        Completion = 0;
        SelectedCostCode1 = null;
        SelectedCostCode2 = null;
        SelectedCostCode3 = null;
        SelectedProject = null;
        SelectedRequisition = null;
        SelectedScaffold = null;
        SelectedScaffoldStatus = null;
        Comment = string.Empty;

        // Passes NotSet, so IsChangeSourceValueChanged returns false and this call refreshes
        // nothing. After a matched scan, the refresh comes from SelectScaffold.
        UpdateAllProperties();
    }

    /// <summary>
    /// Compares by Id with the stored baseline, for example baseline area Id 5 against selected 5
    /// gives false. The cost code source is true if any of the three differs. LoadPage is always
    /// true, and an unknown source throws ArgumentOutOfRangeException.
    /// </summary>
    private bool IsChangeSourceValueChanged(WorkPackageChangeSource workPackageChangeSource)
    {
        return workPackageChangeSource switch
        {
            WorkPackageChangeSource.NotSet => false,
            WorkPackageChangeSource.SelectedScaffold =>
                _previousWorkPackagePageState.SelectedScaffold?.Id != SelectedScaffold?.Id,
            WorkPackageChangeSource.SelectedRequisition =>
                _previousWorkPackagePageState.Requisition?.Id != SelectedRequisition?.Id,
            WorkPackageChangeSource.SelectedWorkType =>
                _previousWorkPackagePageState.WorkType?.Id != SelectedWorkType?.Id,
            WorkPackageChangeSource.SelectedProject =>
                _previousWorkPackagePageState.Project?.Id != SelectedProject?.Id,
            WorkPackageChangeSource.SelectedArea =>
                _previousWorkPackagePageState.Area?.Id != SelectedArea?.Id,
            WorkPackageChangeSource.SelectedScaffoldStatus =>
                _previousWorkPackagePageState.ScaffoldStatus?.Id != SelectedScaffoldStatus?.Id,
            WorkPackageChangeSource.SelectedCostCode =>
                _previousWorkPackagePageState.CostCode1?.Id != SelectedCostCode1?.Id ||
                _previousWorkPackagePageState.CostCode2?.Id != SelectedCostCode2?.Id ||
                _previousWorkPackagePageState.CostCode3?.Id != SelectedCostCode3?.Id,
            WorkPackageChangeSource.Completion =>
                _previousWorkPackagePageState.Completion != Completion,
            WorkPackageChangeSource.LoadPage => true,
            _ => throw new ArgumentOutOfRangeException(nameof(workPackageChangeSource),
                workPackageChangeSource, null)
        };
    }
    #endregion
}
