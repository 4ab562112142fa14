/*
 * Drives a form page for creating, editing or viewing one inspection task, which has an inspector,
 * project, area, scaffold, planned date, description and a ready-to-sync flag. On its first load
 * the page asks the persistence logic for an initial state snapshot and fills every bound property
 * from it. Six per-control logic objects turn a state snapshot into lists, selections, visibility,
 * enablement and mandatory flags. Focus-loss commands, barcode scans and the ready-to-sync switch
 * call UpdateAllProperties, which recomputes those properties only when the changed field differs
 * from the last stored snapshot. OnChanged tracks unsaved edits and tab visibility, and Done or
 * the switch persist the form through Validate and the persistence logic.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.BarcodeScan;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.LEM.WorkPackagePage;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.InspectionTask;
using ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;
using enums = ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage;

/// <summary>
/// Bound properties are plain backing fields raised through SetProperty, while the rules deciding
/// their values live in the injected control logic objects and the inspection service.
/// </summary>
public class InspectionTaskPageViewModel : FormPageViewModel
{
    private readonly IInspectorControlViewLogic _inspectorControlViewLogic;
    private readonly IProjectControlViewLogic _projectControlViewLogic;
    private readonly IAreaControlViewLogic _areaControlViewLogic;
    private readonly IScaffoldControlViewLogic _scaffoldControlViewLogic;
    private readonly IPlannedInspectionDateControlViewLogic _plannedInspectionDateControlViewLogic;
    private readonly IDescriptionControlViewLogic _descriptionControlViewLogic;
    private readonly IAppSettingsHelper _appSettingsHelper;
    private readonly IScaffoldDataService _scaffoldDataService;
    private readonly IPermissionService _permissionService;
    private readonly IDataRetentionHelper _dataRetention;

    /// <summary>
    /// Set only by SetInspectionTaskState; read by the ready-to-sync visibility and enablement, by
    /// InspectionHasCriteria and by the switch in SwitchedReadyToSyncCommand, so it must be
    /// refreshed whenever criteria are added or removed.
    /// </summary>
    private enums.InspectionTaskState _inspectionTaskState;
    
    /// <summary>
    /// Names whose change events mark the form dirty in OnChanged; IsReadyToSync is deliberately
    /// absent, so flipping the switch alone never sets IsDirty.
    /// </summary>
    private readonly List<string> _isDirtyInvokePropertyList = new()
    {
        nameof(SelectedInspector),
        nameof(SelectedProject),
        nameof(SelectedArea),
        nameof(SelectedScaffold),
        nameof(PlannedInspectionDate),
        nameof(Description)
    };

    private List<DropDownViewModel> _inspectorList;
    private List<PairViewModel> _projectList;
    private List<AreaViewModel> _areaList;
    private List<DropDownViewModel> _scaffoldList;
    private DateTime _minimumDate;
    private DateTime? _plannedInspectionDate;
    private DateTime _actualInspectionDate;
    private string _description;
    private DropDownViewModel _selectedInspector;
    private PairViewModel _selectedProject;
    private AreaViewModel _selectedArea;
    private DropDownViewModel _selectedScaffold;
    private string _selectedScaffoldDescription;
    private bool _isReadyToSync;
    private bool _inspectorIsVisible;
    private bool _projectIsVisible;
    private bool _areaIsVisible;
    private bool _scaffoldIsVisible;
    private bool _plannedInspectionDateIsVisible;
    private bool _isReadyToSyncIsVisible;
    private bool _inspectorIsEnabled;
    private bool _projectIsEnabled;
    private bool _areaIsEnabled;
    private bool _scaffoldIsEnabled;
    private bool _plannedInspectionDateIsEnabled;
    private bool _descriptionIsEnabled;
    private bool _isReadyToSyncIsEnabled;
    private bool _inspectorIsMandatory;
    private bool _projectIsMandatory;
    private bool _areaIsMandatory;
    private bool _scaffoldIsMandatory;
    private bool _plannedInspectionDateIsMandatory;

    private readonly IInspectionTaskPersistenceLogic _persistenceLogic;
    private readonly IInspectionDataService _inspectionDataService;
    private readonly IInspectionService _inspectionService;
    
    protected ICommand _clearInspectorCommand;
    protected ICommand _barcodeScanCommand;
    protected ICommand _clearScaffoldCommand;
    protected ICommand _clearProjectCommand;
    protected ICommand _clearAreaCommand;
    protected ICommand _doneCommand;
    private ICommand? _unfocusedScaffoldCommand;
    private ICommand? _unfocusedProjectCommand;
    private ICommand? _unfocusedAreaCommand;
    private ICommand? _unfocusedPlannedInspectionDateCommand;
    private ICommand? _switchedReadyToSyncCommand;

    /// <summary>
    /// Last applied state, null until the first LoadPage; IsChangeSourceValueChanged dereferences
    /// it, so UpdateAllProperties must not run before LoadPage has filled it.
    /// </summary>
    protected InspectionTaskPageState? _previousInspectionTaskPageState;

    public InspectionTaskPageViewModel(
        INavigationService navigationService,
        ICommandFactory commandFactory,
        IPopupHelper popupHelper,
        IMessagingHelper messagingHelper,
        ILoggerManager loggerManager,
        ITranslationService translationService,
        IOperationHelper operation,
        IInspectionTaskPersistenceLogic persistenceLogic,
        IInspectionDataService inspectionDataService,
        IInspectorControlViewLogic inspectorControlViewLogic,
        IProjectControlViewLogic projectControlViewLogic,
        IAreaControlViewLogic areaControlViewLogic,
        IScaffoldControlViewLogic scaffoldControlViewLogic,
        IPlannedInspectionDateControlViewLogic plannedInspectionDateControlViewLogic,
        IDescriptionControlViewLogic descriptionControlViewLogic,
        IInspectionTabComponent inspectionTabComponent,
        IAppSettingsHelper appSettingsHelper,
        IScaffoldDataService scaffoldDataService,
        IInspectionService inspectionService,
        IPermissionService permissionService,
        IDataRetentionHelper dataRetention
    ) : base(navigationService, commandFactory, popupHelper,
        messagingHelper, loggerManager, translationService, operation)
    {
        _persistenceLogic = persistenceLogic;
        _inspectionDataService = inspectionDataService;
        _inspectorControlViewLogic = inspectorControlViewLogic;
        _projectControlViewLogic = projectControlViewLogic;
        _areaControlViewLogic = areaControlViewLogic;
        _scaffoldControlViewLogic = scaffoldControlViewLogic;
        _plannedInspectionDateControlViewLogic = plannedInspectionDateControlViewLogic;
        _descriptionControlViewLogic = descriptionControlViewLogic;
        _appSettingsHelper = appSettingsHelper;
        _scaffoldDataService = scaffoldDataService;
        _inspectionService = inspectionService;
        _permissionService = permissionService;
        InspectionTabComponent = inspectionTabComponent;
        _dataRetention = dataRetention;
    }

    /// <summary>
    /// Tags the passed state itself as a page load and applies every property group; lists go first
    /// because UpdateSelectedValues resolves selections against them. LoadPage calls this before
    /// attaching OnChanged, so the initial fill does not mark the form dirty.
    /// </summary>
    protected void LoadAllProperties(InspectionTaskPageState taskPageState)
    {
        taskPageState.ChangeSource = InspectionTaskChangeSource.LoadPage;

        UpdateCollections(taskPageState);
        UpdateSelectedValues(taskPageState);
        UpdateIsVisible(taskPageState);
        UpdateIsEnabled(taskPageState);
        UpdateIsMandatory(taskPageState);
    }

    protected void UpdateAllProperties(InspectionTaskChangeSource taskChangeSource = InspectionTaskChangeSource.NotSet)
    {
        // Skips all work when the field named by the change source still matches the snapshot,
        // e.g. focus leaving the scaffold picker with the same scaffold Id.
        if (!IsChangeSourceValueChanged(taskChangeSource)) return;

        // Detached so the programmatic updates below neither set IsDirty nor toggle tabs; it is
        // attached again at the end.
        PropertyChanged -= OnChanged;

        var taskPageState = GetPageState(taskChangeSource);

        UpdateCollections(taskPageState);
        UpdateSelectedValues(taskPageState);

        // Rebuilt after selections change so visibility, enablement and mandatory rules see the
        // new lists and selected items rather than the pre-change values.
        taskPageState = GetPageState(taskChangeSource);

        UpdateIsVisible(taskPageState);
        UpdateIsEnabled(taskPageState);
        UpdateIsMandatory(taskPageState);

        // Stored without a change source; it becomes the baseline the next UpdateAllProperties
        // call compares against.
        _previousInspectionTaskPageState = GetPageState();

        PropertyChanged += OnChanged;
    }

    protected void UpdateCollections(InspectionTaskPageState taskPageState)
    {
        // Each control logic builds its own list from the same snapshot; setting a list replaces
        // it, so previous selections must be resolved again below.
        InspectorList = _inspectorControlViewLogic.GetControlSourceData(taskPageState);
        ProjectList = _projectControlViewLogic.GetControlSourceData(taskPageState);
        AreaList = _areaControlViewLogic.GetControlSourceData(taskPageState);
        ScaffoldList = _scaffoldControlViewLogic.GetControlSourceData(taskPageState);
    }

    protected void UpdateSelectedValues(InspectionTaskPageState taskPageState)
    {
        // GetItem receives the logic's chosen item together with the list just assigned above, so
        // these lines depend on UpdateCollections having run first.
        SelectedInspector = GetItem(_inspectorControlViewLogic.GetControlSelectedItem(taskPageState), InspectorList);
        SelectedProject = GetItem(_projectControlViewLogic.GetControlSelectedItem(taskPageState), ProjectList);
        SelectedArea = GetItem(_areaControlViewLogic.GetControlSelectedItem(taskPageState), AreaList);
        SelectedScaffold = GetItem(_scaffoldControlViewLogic.GetControlSelectedItem(taskPageState), ScaffoldList);
        // Goes through the property setter, so a date earlier than MinimumDate is raised to
        // MinimumDate here.
        PlannedInspectionDate = _plannedInspectionDateControlViewLogic.GetControlValue(taskPageState);
        Description = taskPageState.Description;
        IsReadyToSync = taskPageState.IsReadyToSync;
    }

    protected void UpdateIsVisible(InspectionTaskPageState taskPageState)
    {
        InspectorIsVisible = _inspectorControlViewLogic.GetControlIsVisible(taskPageState);
        ProjectIsVisible = _projectControlViewLogic.GetControlIsVisible(taskPageState);
        AreaIsVisible = _areaControlViewLogic.GetControlIsVisible(taskPageState);
        ScaffoldIsVisible = _scaffoldControlViewLogic.GetControlIsVisible(taskPageState);
        // Not driven by control logic: the switch is hidden only when the task state is
        // TaggedInspectionTask and shown in every other state.
        IsReadyToSyncIsVisible = !(_inspectionTaskState == InspectionTaskState.TaggedInspectionTask);
    }

    protected void UpdateIsEnabled(InspectionTaskPageState taskPageState)
    {
        InspectorIsEnabled = _inspectorControlViewLogic.GetControlIsEnabled(taskPageState);
        ProjectIsEnabled = _projectControlViewLogic.GetControlIsEnabled(taskPageState);
        AreaIsEnabled = _areaControlViewLogic.GetControlIsEnabled(taskPageState);
        ScaffoldIsEnabled = _scaffoldControlViewLogic.GetControlIsEnabled(taskPageState);
        PlannedInspectionDateIsEnabled = _plannedInspectionDateControlViewLogic.GetControlIsEnabled(taskPageState);
        DescriptionIsEnabled = _descriptionControlViewLogic.GetControlIsEnabled(taskPageState);
        // Unlike the lines above, this reads the live task state, scaffold Id and planned date
        // instead of the passed snapshot.
        IsReadyToSyncIsEnabled = GetIsReadyToSyncIsEnabled();
    }

    private bool GetIsReadyToSyncIsEnabled()
    {
        // Uses current properties, so inside UpdateAllProperties it sees the selections
        // UpdateSelectedValues has just written.
        return _inspectionService.IsReadyToSyncControlEnabled(_inspectionTaskState, SelectedScaffold?.Id,
            PlannedInspectionDate);
    }

    protected void UpdateIsMandatory(InspectionTaskPageState taskPageState)
    {
        InspectorIsMandatory = _inspectorControlViewLogic.GetControlIsMandatory(taskPageState);
        ProjectIsMandatory = _projectControlViewLogic.GetControlIsMandatory(taskPageState);
        AreaIsMandatory = _areaControlViewLogic.GetControlIsMandatory(taskPageState);
        ScaffoldIsMandatory = _scaffoldControlViewLogic.GetControlIsMandatory(taskPageState);
        PlannedInspectionDateIsMandatory = _plannedInspectionDateControlViewLogic.GetControlIsMandatory(taskPageState);
    }

    #region Properties

    /// <summary>
    /// Created lazily so bindings never read null; GetPageState reads the backing field instead and
    /// can pass null before the first assignment.
    /// </summary>
    public List<DropDownViewModel> InspectorList
    {
        get => _inspectorList ??= new List<DropDownViewModel>();
        protected set => SetProperty(ref _inspectorList, value);
    }

    public List<PairViewModel> ProjectList
    {
        get => _projectList ??= new List<PairViewModel>();
        protected set => SetProperty(ref _projectList, value);
    }

    public List<AreaViewModel> AreaList
    {
        get => _areaList ??= new List<AreaViewModel>();
        protected set => SetProperty(ref _areaList, value);
    }

    public List<DropDownViewModel> ScaffoldList
    {
        get => _scaffoldList ??= new List<DropDownViewModel>();
        protected set => SetProperty(ref _scaffoldList, value);
    }

    public IInspectionTabComponent InspectionTabComponent { get; }

    public bool IsNewMode { get; private set; }

    /// <summary>
    /// Save is offered only while the page is editable and the task is not marked ready to sync;
    /// the IsReadyToSync setter raises this change, and LoadPage raises it once after the initial
    /// fill.
    /// </summary>
    public bool SaveButtonIsVisible => !IsReadOnly && !IsReadyToSync;

    public DropDownViewModel SelectedInspector
    {
        get => _selectedInspector;
        set => SetProperty(ref _selectedInspector, value);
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

    public DropDownViewModel SelectedScaffold
    {
        get => _selectedScaffold;
        set
        {
            // The description is cleared first so the old scaffold's text disappears at once; when
            // the new value is null it stays empty and no lookup runs.
            SetProperty(ref _selectedScaffold, value);
            
            SelectedScaffoldDescription = string.Empty;
            
            Operation.ExecAsync(async () =>
            {
                if (_selectedScaffold != null)
                {
                    // Runs asynchronously after the setter returns, so SelectedScaffoldDescription
                    // can arrive after other code has already read it.
                    var scaffoldModel = await _scaffoldDataService.Get(value.Id!);
                    SelectedScaffoldDescription = scaffoldModel.Description;
                }
            });
        }
    }
    
    public string SelectedScaffoldDescription
    {
        get => _selectedScaffoldDescription;
        set
        {
            SetProperty(ref _selectedScaffoldDescription, value);
            // The visibility flag is derived from this value, so its change must be raised by
            // hand.
            OnPropertyChanged(nameof(SelectedScaffoldDescriptionIsVisible));
        }
    }

    public bool SelectedScaffoldDescriptionIsVisible =>
        !string.IsNullOrEmpty(SelectedScaffoldDescription);

    public DateTime MinimumDate
    {
        get => _minimumDate;
        set
        {
            SetProperty(ref _minimumDate, value);
            // Raised so bindings re-read the planned date; the stored date itself is not
            // re-clamped until it is next assigned.
            OnPropertyChanged(nameof(PlannedInspectionDate));
        }
    }

    public DateTime? PlannedInspectionDate
    {
        get => _plannedInspectionDate;
        set
        {
            // A value ten days before MinimumDate is stored as MinimumDate; null stays null,
            // because a comparison involving a null nullable yields false.
            var newValue = value < MinimumDate ? (DateTime?)MinimumDate : value;
            SetProperty(ref _plannedInspectionDate, newValue);
        }
    }

    public DateTime ActualInspectionDate
    {
        get => _actualInspectionDate;
        set => SetProperty(ref _actualInspectionDate, value);
    }

    public string Description
    {
        get => _description;
        set => SetProperty(ref _description, value);
    }

    public bool IsReadyToSync
    {
        get => _isReadyToSync;
        set
        {
            // SaveButtonIsVisible depends on this flag, so the switch hides or shows Save
            // immediately.
            SetProperty(ref _isReadyToSync, value);
            OnPropertyChanged(nameof(SaveButtonIsVisible));
        }
    }

    public bool InspectorIsVisible
    {
        get => _inspectorIsVisible;
        set => SetProperty(ref _inspectorIsVisible, value);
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

    public bool ScaffoldIsVisible
    {
        get => _scaffoldIsVisible;
        set => SetProperty(ref _scaffoldIsVisible, value);
    }

    public bool PlannedInspectionDateIsVisible
    {
        get => _plannedInspectionDateIsVisible;
        set => SetProperty(ref _plannedInspectionDateIsVisible, value);
    }

    public bool IsReadyToSyncIsVisible
    {
        get => _isReadyToSyncIsVisible;
        set => SetProperty(ref _isReadyToSyncIsVisible, value);
    }

    public bool InspectorIsEnabled
    {
        get => _inspectorIsEnabled;
        set => SetProperty(ref _inspectorIsEnabled, value);
    }

    public bool ProjectIsEnabled
    {
        get => _projectIsEnabled;
        set => SetProperty(ref _projectIsEnabled, value);
    }

    public bool AreaIsEnabled
    {
        get => _areaIsEnabled;
        set => SetProperty(ref _areaIsEnabled, value);
    }

    public bool ScaffoldIsEnabled
    {
        get => _scaffoldIsEnabled;
        set => SetProperty(ref _scaffoldIsEnabled, value);
    }

    public bool PlannedInspectionDateIsEnabled
    {
        get => _plannedInspectionDateIsEnabled;
        set => SetProperty(ref _plannedInspectionDateIsEnabled, value);
    }

    public bool DescriptionIsEnabled
    {
        get => _descriptionIsEnabled;
        set => SetProperty(ref _descriptionIsEnabled, value);
    }

    public bool IsReadyToSyncIsEnabled
    {
        get => _isReadyToSyncIsEnabled;
        set => SetProperty(ref _isReadyToSyncIsEnabled, value);
    }

    public bool InspectorIsMandatory
    {
        get => _inspectorIsMandatory;
        set => SetProperty(ref _inspectorIsMandatory, value);
    }

    public bool ProjectIsMandatory
    {
        get => _projectIsMandatory;
        set => SetProperty(ref _projectIsMandatory, value);
    }

    public bool AreaIsMandatory
    {
        get => _areaIsMandatory;
        set => SetProperty(ref _areaIsMandatory, value);
    }

    public bool ScaffoldIsMandatory
    {
        get => _scaffoldIsMandatory;
        set => SetProperty(ref _scaffoldIsMandatory, value);
    }

    public bool PlannedInspectionDateIsMandatory
    {
        get => _plannedInspectionDateIsMandatory;
        set => SetProperty(ref _plannedInspectionDateIsMandatory, value);
    }
    #endregion

    #region Commands

    /// <summary>
    /// Fires when the scaffold field loses focus; UpdateAllProperties recomputes dependent fields
    /// only if the scaffold Id differs from the snapshot.
    /// </summary>
    public ICommand UnfocusedScaffoldCommand => _unfocusedScaffoldCommand
        ??= CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                UpdateAllProperties(InspectionTaskChangeSource.SelectedScaffold);
            });
        });

    /// <summary>
    /// Same pattern for the project field, compared by project Id against the snapshot.
    /// </summary>
    public ICommand UnfocusedProjectCommand => _unfocusedProjectCommand
        ??= CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                UpdateAllProperties(InspectionTaskChangeSource.SelectedProject);
            });
        });

    /// <summary>
    /// Same pattern for the area field, compared by area Id against the snapshot.
    /// </summary>
    public ICommand UnfocusedAreaCommand => _unfocusedAreaCommand
        ??= CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                UpdateAllProperties(InspectionTaskChangeSource.SelectedArea);
            });
        });

    /// <summary>
    /// Same pattern for the planned date, compared with Equals so two null dates count as
    /// unchanged.
    /// </summary>
    public ICommand UnfocusedPlannedInspectionDateCommand => _unfocusedPlannedInspectionDateCommand
        ??= CommandFactory.CreateCommand(() =>
        {
            Operation.UserAction(() =>
            {
                UpdateAllProperties(InspectionTaskChangeSource.PlannedInspectionDate);
            });
        });

    /// <summary>
    /// Stops when camera permission is not granted; otherwise SelectScaffold is subscribed to the
    /// scanner's ListItemSelected message before the scanner page is pushed, so the scanned label
    /// reaches this page, and SelectScaffold removes the subscription.
    /// </summary>
    public ICommand BarcodeScanCommand => _barcodeScanCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserActionAsync(async () =>
        {
            if (!await _permissionService.CheckCameraPermissionGrantedAsync())
            {
                _loggerManager.End();
                return;
            }

            MessagingHelper.Subscribe<BarcodeScanPageViewModel, string>(this,
                MessagesTypes.ListItemSelected, SelectScaffold);

            await NavigationService.PushViewAsync(typeof(BarcodeScanPageViewModel));
        });
    });

    /// <summary>
    /// Mandatory flags are recomputed from the current state first because Validate reads
    /// ScaffoldIsMandatory and PlannedInspectionDateIsMandatory.
    /// </summary>
    public ICommand DoneCommand => _doneCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserActionAsync(async () =>
        {
            UpdateIsMandatory(GetPageState());
            await SaveInspection();
        });
    });

    public ICommand SwitchedReadyToSyncCommand => _switchedReadyToSyncCommand
        ??= CommandFactory.CreateCommand(() =>
        {
            Operation.UserActionAsync(async () =>
            {
                // A read-only page ignores the switch, except for InspectionTaskWithLocalCriteria,
                // which falls through to the message that turns the switch back off.
                if (PageMode == PageMode.ReadOnly && _inspectionTaskState != InspectionTaskState.InspectionTaskWithLocalCriteria)
                {
                    _loggerManager.End();
                    return;
                }

                switch (_inspectionTaskState)
                {
                    // A local task with criteria can only be marked ready after the user agrees to
                    // drop its checklist; on agreement the criteria are deleted, the label updated
                    // and the task state reloaded so later steps see a task without criteria.
                    case InspectionTaskState.LocalInspectionTaskWithCriteria:
                    {
                        var criteriaListWillBeDeleted = await PopupHelper.ShowConfirmAsync(
                            TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_DeleteChecklist_Confirmation"),
                            TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_DeleteChecklist_Message"),
                            TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_OK"),
                            TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_Cancel")
                        );

                        if (criteriaListWillBeDeleted)
                        {
                            await _inspectionDataService.DeleteCriteriaList(_inspectionDataService.CurrentId!,false);
                            InspectionTabComponent.UpdateCheckListLabel(false);
                            await SetInspectionTaskState();
                        }
                        else
                        {
                            // Declining turns the switch back off and ends without saving or
                            // recomputing anything.
                            IsReadyToSync = false;
                            _loggerManager.End();
                            return;
                        }
                        break;
                    }
                    case InspectionTaskState.InspectionTaskWithLocalCriteria:
                    {
                        // This state cannot be synchronised, so the switch is reset and an
                        // information message replaces the save.
                        IsReadyToSync = false;
                        
                        await PopupHelper.ShowMessageAsync(
                            TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_Validation_Information"),
                            TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_OnlyTaggedInspectionCanBeSynchronized"),
                            TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_OK")
                        );
                        
                        _loggerManager.End();
                        return;
                    }
                }
                
                // Reached for every state other than the two handled above; the snapshot still
                // holds the old flag, so the comparison sees the change and recomputes before
                // saving.
                UpdateAllProperties(InspectionTaskChangeSource.IsReadyToSync);
                await SaveInspection();
            });
        });
    #endregion

    /// <summary>
    /// LoadPage runs before the base loading step, so page state is filled by the time the base
    /// class proceeds.
    /// </summary>
    public override async Task OnLoading()
    {
        _loggerManager.Start();
        await LoadPage();
        await base.OnLoading();
        _loggerManager.End();
    }

    public override void OnDisappearing()
    {
        _loggerManager.Start();
        Operation.Exec(() =>
        {
            // Detaching here balances the attachment made on every LoadPage, keeping one
            // subscription as long as appear and disappear alternate.
            PropertyChanged -= OnChanged;
            base.OnDisappearing();
        });
        _loggerManager.End();
    }
    
    protected override async Task LoadPage()
    {
        _loggerManager.Start();

        // Get permitted minimum date
        MinimumDate = await _dataRetention.GetDataRetentionDate();

        // Initialisation happens only on the first load; later loads, such as returning from the
        // scanner page, keep the current values and snapshot.
        if (_previousInspectionTaskPageState == null)
        {
            await _persistenceLogic.Init();
            IsNewMode = _persistenceLogic.IsNew;
            // The tag check must follow this call because it returns early when the mode is New,
            // and it may then switch the page to read-only.
            SetPageMode(_persistenceLogic.IsLocalOnly ,IsNewMode);
            await SetReadOnlyPageModeWhenInspectionTagged();

            _previousInspectionTaskPageState = await _persistenceLogic.GetInitialPageState();
            // Copies the final page mode, including a read-only switch for tagged inspections,
            // into the snapshot the control logic will read.
            _previousInspectionTaskPageState.PageMode = PageMode;
            
            // The task state query uses PageMode to decide whether the inspection is new, so it
            // must follow the mode setup; InspectionHasCriteria then reads the fresh state.
            await SetInspectionTaskState();
            InspectionTabComponent.UpdateCheckListLabel(InspectionHasCriteria());

            LoadAllProperties(_previousInspectionTaskPageState);
            OnPropertyChanged(nameof(SaveButtonIsVisible));
        }

        // Tabs are shown only for existing inspections, that is in edit or read-only mode, never
        // for a new one.
        if (PageMode is PageMode.Edit or PageMode.ReadOnly)
        {
            InspectionTabComponent.TabsAreVisible = true;
            await InspectionTabComponent.RefreshTabsAccessibility();
        }

        // Attached after the initial fill so loading values never counts as a user edit.
        PropertyChanged += OnChanged;
        
        await Task.CompletedTask;

        _loggerManager.End();
    }

    /// <summary>
    /// Returns false without persisting when Validate fails, which has already shown the reason to
    /// the user. On success it persists the current snapshot, refreshes tab access and clears
    /// IsDirty.
    /// </summary>
    protected async Task<bool> SaveInspection()
    {
        _loggerManager.Start();

        if (!await Validate())
        {
            _loggerManager.End();
            return false;
        }

        var currentPageState = GetPageState();

        await _persistenceLogic.Save(currentPageState);
        await InspectionTabComponent.RefreshTabsAccessibility();
        // Clearing IsDirty raises OnChanged, which shows the tabs again if the data service now
        // holds a current inspection Id.
        IsDirty = false;

        _loggerManager.End();
        return true;
    }

    private bool IsValid()
    {
        if (SelectedScaffold?.Id == null)
            return false;

        if (!PlannedInspectionDate.HasValue)
            return false;

        return true;
    }

    /// <summary>
    /// Checks only fields currently flagged mandatory, scaffold before planned date, and stops at
    /// the first gap, so the user sees at most one message per attempt.
    /// </summary>
    public async Task<bool> Validate()
    {
        _loggerManager.Start();

        if (ScaffoldIsMandatory)
        {
            if (SelectedScaffold?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_Validation_Information"),
                    TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_Validation_ScaffoldIsMandatory"),
                    TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_Validation_OK"));

                _loggerManager.End();
                return false;
            }
        }

        if (PlannedInspectionDateIsMandatory)
        {
            if (!PlannedInspectionDate.HasValue)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_Validation_Information"),
                    TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_Validation_PlannedDateIsMandatory"),
                    TranslationService.GetText("group:Mobile_Main;key:InspectionTaskPage_Message_Validation_OK"));

                _loggerManager.End();
                return false;
            }
        }

        _loggerManager.End();
        return true;
    }

    /// <summary>
    /// Reads backing fields rather than getters, so lists that were never assigned are passed as
    /// null and the planned date is taken exactly as stored. Only the inspector, scaffold, planned
    /// date and description enablement and three mandatory flags go into the snapshot, together
    /// with the change source and the current page mode.
    /// </summary>
    private InspectionTaskPageState GetPageState(
        InspectionTaskChangeSource taskChangeSource = InspectionTaskChangeSource.NotSet)
    {
        var inspector = _selectedInspector;
        var scaffold = _selectedScaffold;
        var project = _selectedProject;
        var area = _selectedArea;
        var plannedInspectionDate = _plannedInspectionDate;
        var description = _description;
        var isReadyToSync = _isReadyToSync;

        var inspectorIsEnabled = _inspectorIsEnabled;
        var scaffoldIsEnabled = _scaffoldIsEnabled;
        var plannedInspectionDateIsEnabled = _plannedInspectionDateIsEnabled;
        var descriptionIsEnabled = _descriptionIsEnabled;

        var inspectorIsMandatory = _inspectorIsMandatory;
        var scaffoldIsMandatory = _scaffoldIsMandatory;
        var plannedInspectionDateIsMandatory = _plannedInspectionDateIsMandatory;

        var scaffoldList = _scaffoldList;
        var projectList = _projectList;
        var areaList = _areaList;

        var taskPageState = new InspectionTaskPageState(inspector, scaffold, project, area, plannedInspectionDate,
            isReadyToSync, description, inspectorIsEnabled, scaffoldIsEnabled, plannedInspectionDateIsEnabled,
            descriptionIsEnabled, inspectorIsMandatory, scaffoldIsMandatory, plannedInspectionDateIsMandatory,
            scaffoldList, projectList, areaList, taskChangeSource, PageMode);
        return taskPageState;
    }

    /// <summary>
    /// Marks the form dirty when a listed field changes on an editable page. When IsDirty changes,
    /// tabs stay hidden while no inspection Id is current and are otherwise shown only while there
    /// are no unsaved edits; editing the description of a saved inspection hides the tabs until the
    /// next save.
    /// </summary>
    protected void OnChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (PageMode != PageMode.ReadOnly && _isDirtyInvokePropertyList.Contains(e.PropertyName ?? string.Empty))
        {
            IsDirty = true;
        }

        if (e.PropertyName == nameof(IsDirty))
        {
            if (_inspectionDataService.CurrentId == null)
            {
                InspectionTabComponent.TabsAreVisible = false;
            }
            else
            {
                InspectionTabComponent.TabsAreVisible = !IsDirty;
            }
        }
    }

    /// <summary>
    /// Handles a label returned by the scanner page. A match in ScaffoldList selects that scaffold
    /// and recomputes dependent fields; an unknown label shows a not-found message naming it; an
    /// empty label does nothing; in each of these cases the subscription is removed at the end.
    /// </summary>
    protected void SelectScaffold(object sender, string scaffoldLabel)
    {
        _loggerManager.Start();

        Operation.ExecAsync(async () =>
        {
            if (!string.IsNullOrEmpty(scaffoldLabel))
            {
                // Matching is by exact label within the current list only, so a scaffold filtered
                // out by the chosen project or area counts as not found.
                var scaffold = ScaffoldList.FirstOrDefault(x=>x.Label == scaffoldLabel);
                if (scaffold != null)
                {
                    // Set explicitly because OnChanged may be detached at this point, as it is
                    // between OnDisappearing and the next LoadPage.
                    IsDirty = true;
                    SelectedScaffold = scaffold;

                    // The new selection differs from the snapshot, so this recomputes lists,
                    // visibility, enablement and mandatory flags for the scanned scaffold.
                    UpdateAllProperties(InspectionTaskChangeSource.SelectedScaffold);
                }
                else
                {
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_ScaffoldNotFound_InformationTitle"),
                        string.Format(TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_ScaffoldNotFound_Scaffold{0}NotFound"),
                            scaffoldLabel),
                        TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_ScaffoldNotFound_OK"));
                }
            }

            MessagingHelper.Unsubscribe<BarcodeScanPageViewModel, string>(this, MessagesTypes.ListItemSelected);
        });

        _loggerManager.End();
    }

    public override async Task OnBackButton()
    {
        _loggerManager.Start();
        
        // Reset current inspection Id
        _inspectionDataService.SetCurrentId(null);
        
        // Runs after the Id is cleared, so whatever the base navigation shows next no longer sees
        // this inspection as current.
        await base.OnBackButton();
        _loggerManager.End();
    }

    /// <summary>
    /// Compares only the field named by the source against the snapshot, by Id for reference
    /// fields; NotSet always yields false, LoadPage always true, and any other value throws. With
    /// project Id 5 in both the snapshot and the selection, the result is false and
    /// UpdateAllProperties does nothing.
    /// </summary>
    private bool IsChangeSourceValueChanged(InspectionTaskChangeSource taskChangeSource)
    {
        return taskChangeSource switch
        {
            InspectionTaskChangeSource.NotSet => false,
            InspectionTaskChangeSource.SelectedProject => _previousInspectionTaskPageState!.Project?.Id != SelectedProject?.Id,
            InspectionTaskChangeSource.SelectedArea => _previousInspectionTaskPageState!.Area?.Id != SelectedArea?.Id,
            InspectionTaskChangeSource.SelectedScaffold => _previousInspectionTaskPageState!.SelectedScaffold?.Id != SelectedScaffold?.Id,
            InspectionTaskChangeSource.IsReadyToSync => _previousInspectionTaskPageState!.IsReadyToSync != IsReadyToSync,
            InspectionTaskChangeSource.PlannedInspectionDate => !Equals(_previousInspectionTaskPageState!.PlannedInspectionDate, PlannedInspectionDate),
            InspectionTaskChangeSource.LoadPage => true,
            _ => throw new ArgumentOutOfRangeException(nameof(taskChangeSource), taskChangeSource, null)
        };
    }

    /// <summary>
    /// Passes whether the page is in New mode to the data service and caches the returned state in
    /// _inspectionTaskState.
    /// </summary>
    private async Task SetInspectionTaskState()
    {
        _loggerManager.Start();

        var isNew = PageMode == PageMode.New;
            
        var taskState = await _inspectionDataService.GetInspectionState(isNew);

        _inspectionTaskState = taskState;
        _loggerManager.End();
    }
    
    /// <summary>
    /// Only the two without-criteria states count as lacking criteria; every other state, including
    /// a tagged task, makes the checklist label report criteria.
    /// </summary>
    private bool InspectionHasCriteria()
    {
        if (_inspectionTaskState == InspectionTaskState.LocalInspectionTaskWithoutCriteria || _inspectionTaskState == InspectionTaskState.InspectionTaskWithoutCriteria)
            return false;
        
        return true;
    }

    /// <summary>
    /// New inspections are skipped; for others the current inspection is loaded and a non-null
    /// ScaffoldTag switches the page to read-only.
    /// </summary>
    private async Task SetReadOnlyPageModeWhenInspectionTagged()
    {
        _loggerManager.Start();

        if (PageMode == PageMode.New)
        {
            _loggerManager.End();
            return;
        }

        var inspection = await _inspectionDataService.GetCurrent();
        var isInspectionTagged = inspection.ScaffoldTag != null;

        if (isInspectionTagged)
        {
            SetReadOnlyPageMode();
        }

        _loggerManager.End();
    }
}
