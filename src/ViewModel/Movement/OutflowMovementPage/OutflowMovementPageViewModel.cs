/*
 * Drives the outflow movement page. On first load it asks the persistence logic for an initial
 * page state, then fills the dropdown lists, selected values, date range and the visible, enabled
 * and mandatory flags through per-control logic objects. Each refresh reads an
 * OutflowMovementPageState snapshot built from the backing fields.
 * previousOutflowMovementPageState holds the last snapshot, so a refresh runs only when the value
 * that triggered it really changed. OnChanged marks the page dirty when a tracked field is edited
 * and hides the tabs while changes are unsaved; it is detached during programmatic refreshes and
 * while the page is away. The Done and ready-to-sync actions validate and then save a fresh
 * snapshot.
 */
using System.ComponentModel;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow;
using System.Windows.Input;

namespace ZalreTia.ViewModel.Movement.OutflowMovementPage;

public class OutflowMovementPageViewModel : BaseMovementPageViewModel
{
    /// <summary>
    /// Names of the properties whose change events mark the page dirty in OnChanged. They are
    /// compared as plain strings to PropertyChangedEventArgs.PropertyName, so renaming a property
    /// without updating this list silently stops dirty tracking for it.
    /// </summary>
    private readonly List<string> _isDirtyInvokePropertyList = new()
    {
        "SelectedYardFrom",
        "SelectedSupplierTo",
        "Date",
        "Comment",
        "DeliveryNumber",
        "PONumber"
    };
    protected readonly IOutflowYardFromControlViewLogic _yardFromControlViewLogic;
    protected readonly IOutflowSupplierToControlViewLogic _supplierToControlViewLogic;
    protected readonly IOutflowDateControlViewLogic _outflowDateControlViewLogic;
    protected readonly IOutflowCommentControlViewLogic _outflowCommentControlViewLogic;
    protected readonly IOutflowMovementPersistenceLogic _outflowMovementPersistenceLogic;
    protected readonly IOutflowDeliveryNumberControlViewLogic _outflowDeliveryNumberControlViewLogic;
    protected readonly IOutflowPONumberControlViewLogic _outflowPONumberControlViewLogic;
    protected readonly IDataInconsistencyCheckerService _dataInconsistencyCheckerService;
    protected readonly IAppSettingsHelper _appSettingsHelper;
    private readonly IWorkPackageManager _workPackageManager;
    private readonly ILemReadyToSyncValidator _lemReadyToSyncValidator;
    private readonly IPermissionService _permissionService;
    private readonly IDataRetentionHelper _dataRetention;
    /// <summary>
    /// Assigned the same injected instance as _outflowMovementPersistenceLogic, so both fields
    /// reach the same init, save and invoke-source state.
    /// </summary>
    private readonly IOutflowMovementPersistenceLogic _outflowPersistenceLogic;
    private readonly IConstService _consts;
    protected string _movementType;
    protected List<DropDownViewModel> _yardFromList;
    protected List<DropDownViewModel> _supplierToList;
    protected DropDownViewModel _selectedYardFrom;
    protected DropDownViewModel _selectedSupplierTo;
    protected DateTime _date;
    /// <summary>
    /// Retention date read in LoadPage and passed into every page state that GetPageState builds.
    /// </summary>
    private DateTime _dataRetentionDate;
    private DateTime _maximumDate;
    private DateTime _minimumDate;
    /// <summary>
    /// Last accepted date, restored by UnfocusedDateCommand when the user cancels an out-of-range
    /// date confirmation.
    /// </summary>
    private DateTime _previousDate;
    protected string _comment;
    protected string _deliveryNumber;
    protected string _pONumber;
    private bool _isReadyToSyncIsVisible;
    protected bool _isReadyToSync;
    protected bool _isLocalOnly;
    protected bool _yardFromIsVisible;
    protected bool _supplierToIsVisible;
    protected bool _isLinkedToWorkPackageVisible;
    protected bool _yardFromIsEnabled;
    protected bool _supplierToIsEnabled;
    protected bool _dateIsEnabled;
    protected bool _commentIsEnabled;
    protected bool _deliveryNumberIsEnabled;
    protected bool _pONumberIsEnabled;
    protected bool _isReadyToSyncIsEnabled;
    protected bool _yardFromIsMandatory;
    protected bool _supplierToIsMandatory;
    protected bool _dateIsMandatory;
    protected bool _isLoadingData;
    protected ICommand _clearYardFromCommand;
    protected ICommand _clearSupplierToCommand;
    protected ICommand _doneCommand;
    protected ICommand _deleteCommand;
    private ICommand _switchedReadyToSyncCommand;
    private ICommand _unfocusedYardFromCommand;
    private ICommand _unfocusedSupplierToCommand;
    private ICommand _unfocusedDateCommand;
    /// <summary>
    /// Last snapshot of the page. It is the baseline for IsChangeSourceValueChanged, and LoadPage
    /// treats a non-null value as "already initialised", skipping re-initialisation.
    /// </summary>
    protected OutflowMovementPageState previousOutflowMovementPageState;

    public OutflowMovementPageViewModel(
        INavigationService navigationService,
        ICommandFactory commandFactory,
        IPopupHelper popupHelper,
        IMessagingHelper messagingHelper,
        ILoggerManager loggerManager,
        ITranslationService translationService,
        IOperationHelper operation,
        IOutflowYardFromControlViewLogic outflowYardFromControlViewLogic,
        IOutflowSupplierToControlViewLogic outflowSupplierToControlViewLogic,
        IOutflowMovementPersistenceLogic outflowMovementPersistenceLogic,
        IOutflowDateControlViewLogic outflowDateControlViewLogic,
        IOutflowCommentControlViewLogic outflowCommentControlViewLogic,
        IMovementDataService movementDataService,
        IConstService consts,
        IMovementTabComponent movementTabComponent,
        IDataInconsistencyCheckerService dataInconsistencyCheckerService,
        IAppSettingsHelper appSettingsHelper,
        IWorkPackageManager workPackageManager,
        ILemReadyToSyncValidator lemReadyToSyncValidator,
        IPermissionService permissionService,
        IDataRetentionHelper dataRetention,
        IOutflowDeliveryNumberControlViewLogic outflowDeliveryNumberControlViewLogic,
        IOutflowPONumberControlViewLogic outflowPoNumberControlViewLogic) :
        base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService,
            operation, movementDataService)
    {
        // Both persistence fields receive the same object; the movement type is fixed to the
        // outflow constant and goes into every page state.
        _outflowPersistenceLogic = outflowMovementPersistenceLogic;
        _yardFromControlViewLogic = outflowYardFromControlViewLogic;
        _supplierToControlViewLogic = outflowSupplierToControlViewLogic;
        _outflowDateControlViewLogic = outflowDateControlViewLogic;
        _outflowCommentControlViewLogic = outflowCommentControlViewLogic;
        _dataInconsistencyCheckerService = dataInconsistencyCheckerService;
        _appSettingsHelper = appSettingsHelper;
        _workPackageManager = workPackageManager;
        _lemReadyToSyncValidator = lemReadyToSyncValidator;
        _permissionService = permissionService;
        _outflowMovementPersistenceLogic = outflowMovementPersistenceLogic;
        _outflowDeliveryNumberControlViewLogic = outflowDeliveryNumberControlViewLogic;
        _outflowPONumberControlViewLogic = outflowPoNumberControlViewLogic;
        _consts = consts;
        _movementType = _consts.MovementType.OUTFLOW;
        MovementTabComponent = movementTabComponent;
        _dataRetention = dataRetention;
    }


    /// <summary>
    /// Initial fill from a single snapshot. Tagging the state with LoadPage lets the control logic
    /// tell a page load apart from a user change. Unlike UpdateAllProperties, it does not
    /// re-snapshot between steps, so the flag rules see the state as loaded.
    /// </summary>
    protected void LoadAllProperties(OutflowMovementPageState pageState)
    {
        pageState.ChangeSource = MovementChangeSource.LoadPage;

        // The date range is set first so that the Date assigned in UpdateSelectedValues is clamped
        // to the new bounds. Collections come before selections because selected items are looked
        // up in the fresh lists.
        SetDateRange(pageState);
        UpdateCollections(pageState);
        UpdateSelectedValues(pageState);
        UpdateIsVisible(pageState);
        UpdateIsEnabled(pageState);
        UpdateIsMandatory(pageState);
    }

    /// <summary>
    /// Refreshes the page after a user change identified by changeSource. With the default NotSet
    /// it does nothing, because IsChangeSourceValueChanged returns false for that value.
    /// </summary>
    protected void UpdateAllProperties(MovementChangeSource changeSource = MovementChangeSource.NotSet)
    {
        // Skips the refresh when the triggering value equals the baseline. For example, a
        // cancelled date that was reverted to the previous value leaves nothing to recompute.
        if (!IsChangeSourceValueChanged(changeSource)) return;
        // The handler is detached so the property sets below do not mark the page dirty; it is
        // reattached at the end. An exception in between would leave it detached.
        PropertyChanged -= OnChanged;

        // fetch the page state
        var pageState = GetPageState(changeSource);
        // now we have reference to the previous page state
        previousOutflowMovementPageState = pageState;

        // update all the properties and find out what have changed
        SetDateRange(pageState);
        UpdateCollections(pageState);
        UpdateSelectedValues(pageState);

        // now fetch the page state
        pageState = GetPageState(changeSource);

        // Visibility, enablement and mandatory rules are evaluated against the second snapshot,
        // which carries the lists, selections and date just assigned rather than the pre-refresh
        // values.
        UpdateIsVisible(pageState);
        UpdateIsEnabled(pageState);
        UpdateIsMandatory(pageState);

        // Stores a snapshot without a change source as the new baseline, including the flags just
        // computed, for the next change comparison.
        previousOutflowMovementPageState = GetPageState();

        PropertyChanged += OnChanged;
    }

    /// <summary>
    /// The date control logic writes the bounds into pageState, and they are then copied to the
    /// bound properties. Each setter re-raises Date so the picker re-reads it against the new
    /// range.
    /// </summary>
    private void SetDateRange(OutflowMovementPageState pageState)
    {
        _outflowDateControlViewLogic.SetDateRange(pageState);
        MinimumDate = pageState.MinimumDate;
        MaximumDate = pageState.MaximumDate;
    }

    protected void UpdateCollections(OutflowMovementPageState pageState)
    {
        // *** COMMON PROPERTIES ***
        YardFromList = _yardFromControlViewLogic.GetControlSourceData(pageState);
        // Replacing a list raises its change through SetProperty; selections are re-resolved
        // against it in UpdateSelectedValues.
        SupplierToList = _supplierToControlViewLogic.GetControlSourceData(pageState);
    }

    protected void UpdateSelectedValues(OutflowMovementPageState pageState)
    {
        // *** COMMON PROPERTIES ***
        SelectedYardFrom = GetItem(_yardFromControlViewLogic.GetControlSelectedItem(pageState), YardFromList);
        // The selected item is looked up in the list just loaded, so UpdateCollections must run
        // first.
        SelectedSupplierTo = GetItem(_supplierToControlViewLogic.GetControlSelectedItem(pageState), SupplierToList);
        Date = _outflowDateControlViewLogic.GetControlValue(pageState);
        DeliveryNumber = _outflowDeliveryNumberControlViewLogic.GetControlValue(pageState);
        PONumber = _outflowPONumberControlViewLogic.GetControlValue(pageState);
        // Remembers the loaded date as the revert target for the date confirmation prompts.
        _previousDate = Date;

        IsReadyToSync = pageState.IsReadyToSync;
        // Comment is taken straight from the page state, without going through the comment control
        // logic.
        Comment = pageState.Comment;
    }


    protected void UpdateIsVisible(OutflowMovementPageState pageState)
    {
        // *** COMMON PROPERTIES ***
        YardFromIsVisible = _yardFromControlViewLogic.GetControlIsVisible(pageState);
        SupplierToIsVisible = _supplierToControlViewLogic.GetControlIsVisible(pageState);
    }

    protected void UpdateIsEnabled(OutflowMovementPageState pageState)
    {
        // *** COMMON PROPERTIES ***
        YardFromIsEnabled = _yardFromControlViewLogic.GetControlIsEnabled(pageState);
        SupplierToIsEnabled = _supplierToControlViewLogic.GetControlIsEnabled(pageState);
        DateIsEnabled = _outflowDateControlViewLogic.GetControlIsEnabled(pageState);
        CommentIsEnabled = _outflowCommentControlViewLogic.GetControlIsEnabled(pageState);
        DeliveryNumberIsEnabled = _outflowDeliveryNumberControlViewLogic.GetControlIsEnabled(pageState);
        PONumberIsEnabled = _outflowPONumberControlViewLogic.GetControlIsEnabled(pageState);
        // Whether the ready-to-sync switch can be toggled is decided by the persistence logic, not
        // by a per-control logic object.
        IsReadyToSyncIsEnabled = GetIsReadyToSyncIsEnabled(pageState);
    }

    protected void UpdateIsMandatory(OutflowMovementPageState pageState)
    {
        // *** COMMON PROPERTIES ***
        YardFromIsMandatory = _yardFromControlViewLogic.GetControlIsMandatory(pageState);
        SupplierToIsMandatory = _supplierToControlViewLogic.GetControlIsMandatory(pageState);
    }

    public List<DropDownViewModel> YardFromList
    {
        // Lazily creates an empty list so bindings never read null. GetPageState reads the field
        // directly, though, so it can still pass null before the first get or set.
        get => _yardFromList ??= new List<DropDownViewModel>();
        protected set => SetProperty(ref _yardFromList, value);
    }

    public List<DropDownViewModel> SupplierToList
    {
        get => _supplierToList ??= new List<DropDownViewModel>();
        protected set => SetProperty(ref _supplierToList, value);
    }

    public DropDownViewModel SelectedYardFrom
    {
        get => _selectedYardFrom;
        set => SetProperty(ref _selectedYardFrom, value);
    }

    public DropDownViewModel SelectedSupplierTo
    {
        get => _selectedSupplierTo;
        set => SetProperty(ref _selectedSupplierTo, value);
    }

    /// <summary>
    /// Clamps assignments into [MinimumDate, MaximumDate]. Example: with MinimumDate at day 5 and
    /// MaximumDate at day 20, assigning day 3 stores day 5 and day 25 stores day 20.
    /// DateTime.MinValue, the unset value, is replaced by DateTime.Now without clamping.
    /// </summary>
    public DateTime Date
    {
        get => _date;
        set
        {
            if (value == DateTime.MinValue)
            {
                SetProperty(ref _date, DateTime.Now);
            }
            else
            {
                var newValue = value < MinimumDate ? MinimumDate : value > MaximumDate ? MaximumDate : value;
                SetProperty(ref _date, newValue);
            }
        }
    }

    public string Comment
    {
        get => _comment;
        set => SetProperty(ref _comment, value);
    }

    public string DeliveryNumber
    {
        get => _deliveryNumber;
        set => SetProperty(ref _deliveryNumber, value);
    }

    public string PONumber
    {
        get => _pONumber;
        set => SetProperty(ref _pONumber, value);
    }

    public bool IsReadyToSync
    {
        get => _isReadyToSync;
        set
        {
            SetProperty(ref _isReadyToSync, value);
            // Both button visibilities are computed from IsReadyToSync, so they have no setter of
            // their own and must be re-raised here.
            OnPropertyChanged(nameof(DeleteButtonIsVisible));
            OnPropertyChanged(nameof(SaveButtonIsVisible));
        }
    }

    public DateTime MinimumDate
    {
        get => _minimumDate;
        set
        {
            SetProperty(ref _minimumDate, value);
            // Re-raising Date lets the view re-read the current value once the range moves.
            OnPropertyChanged(nameof(Date));
        }
    }

    public DateTime MaximumDate
    {
        get => _maximumDate;
        set
        {
            SetProperty(ref _maximumDate, value);
            OnPropertyChanged(nameof(Date));
        }
    }

    public bool IsReadyToSyncIsVisible
    {
        get => _isReadyToSyncIsVisible;
        set => SetProperty(ref _isReadyToSyncIsVisible, value);
    }

    public bool IsLinkedToWorkPackageVisible
    {
        get => _isLinkedToWorkPackageVisible;
        set => SetProperty(ref _isLinkedToWorkPackageVisible, value);
    }

    /// <summary>
    /// Hidden for read-only pages and for movements already marked ready to sync.
    /// </summary>
    public bool SaveButtonIsVisible => !IsReadOnly && !IsReadyToSync;

    /// <summary>
    /// Shown only when editing an existing movement that is not yet ready to sync.
    /// </summary>
    public bool DeleteButtonIsVisible => IsEdit && !IsReadyToSync;

    public bool YardFromIsVisible
    {
        get => _yardFromIsVisible;
        set => SetProperty(ref _yardFromIsVisible, value);
    }

    public bool SupplierToIsVisible
    {
        get => _supplierToIsVisible;
        set => SetProperty(ref _supplierToIsVisible, value);
    }

    public bool YardFromIsEnabled
    {
        get => _yardFromIsEnabled;
        set => SetProperty(ref _yardFromIsEnabled, value);
    }

    public bool SupplierToIsEnabled
    {
        get => _supplierToIsEnabled;
        set => SetProperty(ref _supplierToIsEnabled, value);
    }

    public bool DateIsEnabled
    {
        get => _dateIsEnabled;
        set => SetProperty(ref _dateIsEnabled, value);
    }

    public bool CommentIsEnabled
    {
        get => _commentIsEnabled;
        set => SetProperty(ref _commentIsEnabled, value);
    }

    public bool DeliveryNumberIsEnabled
    {
        get => _deliveryNumberIsEnabled;
        set => SetProperty(ref _deliveryNumberIsEnabled, value);
    }

    public bool PONumberIsEnabled
    {
        get => _pONumberIsEnabled;
        set => SetProperty(ref _pONumberIsEnabled, value);
    }

    public bool IsReadyToSyncIsEnabled
    {
        get => _isReadyToSyncIsEnabled;
        set => SetProperty(ref _isReadyToSyncIsEnabled, value);
    }

    public bool YardFromIsMandatory
    {
        get => _yardFromIsMandatory;
        set => SetProperty(ref _yardFromIsMandatory, value);
    }

    public bool SupplierToIsMandatory
    {
        get => _supplierToIsMandatory;
        set => SetProperty(ref _supplierToIsMandatory, value);
    }

    public bool DateIsMandatory
    {
        get => _dateIsMandatory;
        set => SetProperty(ref _dateIsMandatory, value);
    }

    public bool IsNewMode { get; protected set; }

    public bool IsLoadingData
    {
        get => _isLoadingData;
        set => SetProperty(ref _isLoadingData, value);
    }
    public IMovementTabComponent MovementTabComponent { get; }

    /// <summary>
    /// Read-only pages simply navigate back. Otherwise the page is marked dirty, mandatory flags
    /// are recomputed from the current values so Validate checks the latest rules, and SaveMovement
    /// validates and persists.
    /// </summary>
    public ICommand DoneCommand =>
        _doneCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            if (PageMode == PageMode.ReadOnly)
            {
                await NavigationService.NavigateBackAsync();
            }
            else
            {
                IsDirty = true;
                UpdateIsMandatory(GetPageState());

                await SaveMovement();
            }
        }));

    public ICommand SwitchedReadyToSyncCommand =>
        _switchedReadyToSyncCommand ??= CommandFactory.CreateCommand(() =>
            Operation.UserActionAsync(async () =>
            {
                // Ignored on read-only pages. SaveMovement returns no result, so the refresh below
                // runs whether or not validation passed, with IsReadyToSync as the change source.
                if (PageMode == PageMode.ReadOnly)
                {
                    return;
                }
                await SaveMovement();
                UpdateAllProperties(MovementChangeSource.IsReadyToSync);
            }));

    /// <summary>
    /// Leaving the dropdown triggers a refresh, which runs only if the selected Id differs from the
    /// baseline.
    /// </summary>
    public ICommand UnfocusedYardFromCommand => _unfocusedYardFromCommand ??= CommandFactory.CreateCommand(() =>
        Operation.UserAction(() => UpdateAllProperties(MovementChangeSource.SelectedYardFrom)));

    public ICommand UnfocusedSupplierToCommand => _unfocusedSupplierToCommand ??=
        CommandFactory.CreateCommand(() =>
            Operation.UserAction(() => UpdateAllProperties(MovementChangeSource.SelectedSupplierTo)));

    public ICommand UnfocusedDateCommand => _unfocusedDateCommand ??= CommandFactory.CreateCommand(
        () => Operation.UserActionAsync(async () =>
        {
            // Dates in the future, compared by calendar day, or earlier than midnight seven days
            // ago need confirmation. Example: any time on the day exactly seven days back passes
            // silently, while eight days back prompts.
            var proceed = true;

            if (Date.Date > DateTime.Today)
            {
                proceed = await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Confirmation"),
                    TranslationService.GetText("group:Mobile_Main;key:Validation_Message_DateTooLate_Message"),
                    TranslationService.GetText("group:Mobile_Main;key:Validation_Message_OK"),
                    TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Cancel"));
            }
            else if (Date < DateTime.Today.AddDays(-7))
            {
                proceed = await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Confirmation"),
                    TranslationService.GetText("group:Mobile_Main;key:Validation_Message_DateTooEarly_Message"),
                    TranslationService.GetText("group:Mobile_Main;key:Validation_Message_OK"),
                    TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Cancel"));
            }

            if (!proceed)
            {
                // On cancel the previous accepted date is restored, which again passes through the
                // Date clamp.
                Date = _previousDate;
            }



            // The accepted or restored date becomes the new revert target. The refresh that
            // follows is a no-op when the date ends up equal to the baseline.
            _previousDate = Date;

            UpdateAllProperties(MovementChangeSource.SelectedDate);
        }));

    public ICommand DeleteCommand =>
        _deleteCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // Deletion is offered only in Edit mode. After confirmation the current movement is
            // deleted through the data service and the page goes back through OnBackButton, so the
            // back-navigation clean-up still runs.
            if (PageMode == PageMode.Edit)
            {
                var answer = await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText("group:Mobile_Movement;key:MovementPage_Message_Delete_Confirmation"),
                    TranslationService.GetText(
                        "group:Mobile_Movement;key:MovementPage_Message_Delete_AreYouSureToDeleteMovementAndAllRelatedData"),
                    TranslationService.GetText("group:Mobile_Movement;key:MovementPage_Message_Delete_OK"),
                    TranslationService.GetText("group:Mobile_Movement;key:MovementPage_Message_Delete_Cancel"));
                if (answer)
                {
                    await _movementDataService.DeleteCurrent();
                    await OnBackButton();
                }
            }
        }));

    public override async Task OnLoading()
    {
        _loggerManager.Start();
        // The page's own load runs before the base loading logic.
        await LoadPage();
        await base.OnLoading();
        _loggerManager.End();
    }

    public override void OnDisappearing()
    {
        _loggerManager.Start();
        Operation.Exec(() =>
        {
            // Detaching here pairs with the attach at the end of LoadPage, so returning to the
            // page does not subscribe OnChanged twice.
            PropertyChanged -= OnChanged;
            base.OnDisappearing();
        });
        _loggerManager.End();
    }

    public override async Task OnUnLoading()
    {
        _loggerManager.Start();
        // Snapshotting on unload makes LoadPage skip re-initialisation when the page loads again,
        // so edited values survive.
        previousOutflowMovementPageState = GetPageState();
        await base.OnUnLoading();
        _loggerManager.End();
    }

    protected override async Task LoadPage()
    {
        _loggerManager.Start();

        // The retention date is kept for page states and also becomes the earliest selectable
        // date; the latest is one day after now.
        var retentionDate = await _dataRetention.GetDataRetentionDate();
        _dataRetentionDate = retentionDate;
        MaximumDate = DateTime.Now.AddDays(1);
        MinimumDate = await _dataRetention.GetDataRetentionDate();

        // Initialisation runs only on first load. Init must complete before IsLocalOnly, IsNew and
        // IsLinkedToWorkPackage are read, and the page mode must be set before it is stamped onto
        // the initial state.
        if (previousOutflowMovementPageState == null)
        {
            await _outflowPersistenceLogic.Init();
            IsReadyToSyncIsVisible = _outflowPersistenceLogic.IsLocalOnly;
            IsNewMode = _outflowPersistenceLogic.IsNew;
            IsLinkedToWorkPackageVisible = _outflowMovementPersistenceLogic.IsLinkedToWorkPackage;

            var isLocalOnly = _outflowPersistenceLogic.IsLocalOnly;

            SetPageMode(isLocalOnly, IsNewMode);

            previousOutflowMovementPageState = await _outflowPersistenceLogic.GetInitialPageState();

            previousOutflowMovementPageState.PageMode = PageMode;
            // Flags are read from the state after the page mode is stamped, because GetPageState
            // and the control logic see PageMode through it.
            IsLoadingData = false;

            LoadAllProperties(previousOutflowMovementPageState);
        }

        // Tabs are shown only for existing or read-only movements; for a new movement they stay as
        // they are until OnChanged reacts to IsDirty.
        if (PageMode is PageMode.Edit or PageMode.ReadOnly)
            MovementTabComponent.TabsAreVisible = true;

        // Attached after the initial fill, so loading values does not mark the page dirty.
        PropertyChanged += OnChanged;

        await Task.CompletedTask;
        _loggerManager.End();
    }

    public override async Task OnBackButton()
    {
        _loggerManager.Start();
        // A movement already marked ready to sync is treated as having no unsaved changes before
        // base back handling.
        if (IsReadyToSync)
        {
            IsDirty = false;
        }
        PutToBucketCurrentId();
        // Current movement id is cleared before leaving. The work package check below uses only
        // the work package id and is skipped on read-only pages.
        _movementDataService.SetCurrentId(null);

        if (_workPackageManager.CurrentId != null &&
            PageMode != PageMode.ReadOnly)
        {
            await _lemReadyToSyncValidator.CheckMovement(_workPackageManager.CurrentId);
        }

        _loggerManager.End();
        await base.OnBackButton();
    }

    protected virtual bool ValidateMovementWithoutMessages()
    {
        return false;
    }

    /// <summary>
    /// Validation failure shows its message inside Validate and returns with IsDirty unchanged.
    /// Only a successful save clears the dirty flag.
    /// </summary>
    protected async Task SaveMovement()
    {
        _loggerManager.Start();
        var isValid = await Validate();
        if (!isValid)
        {
            _loggerManager.End();
            return;
        }

        // A fresh snapshot is saved, so the save reflects every field as it is now.
        var pageState = GetPageState();

        await _outflowPersistenceLogic.Save(pageState);

        IsDirty = false;
        _loggerManager.End();
    }

    protected void OnChanged(object sender, PropertyChangedEventArgs e)
    {
        // The IsDirty exclusion keeps setting IsDirty from re-entering the dirty branch. Read-only
        // pages never become dirty.
        if (PageMode != PageMode.ReadOnly &&
            e.PropertyName != "IsDirty" &&
            _isDirtyInvokePropertyList.Contains(e.PropertyName))
        {
            IsDirty = true;
        }

        // Tabs are hidden while there are unsaved changes, and always hidden when no movement is
        // current, for example a new one not yet saved.
        if (e.PropertyName == "IsDirty")
        {
            if (_movementDataService.CurrentId == null)
            {
                MovementTabComponent.TabsAreVisible = false;
            }
            else
            {
                MovementTabComponent.TabsAreVisible = !IsDirty;
            }
        }
    }

    /// <summary>
    /// Builds the snapshot from backing fields rather than properties, so it captures exactly what
    /// is stored, including null lists. The invoke source comes from the persistence logic.
    /// </summary>
    protected OutflowMovementPageState GetPageState(
        MovementChangeSource changeSource = MovementChangeSource.NotSet)
    {
        var pageState = new OutflowMovementPageState(
            _dataRetentionDate,
            _movementType,
            _yardFromList,
            _supplierToList,
            _selectedYardFrom,
            _selectedSupplierTo,
            _date,
            _comment,
            _deliveryNumberIsEnabled,
            _pONumberIsEnabled,
            _deliveryNumber,
            _pONumber,
            _yardFromIsVisible,
            _supplierToIsVisible,
            _yardFromIsEnabled,
            _supplierToIsEnabled,
            _dateIsEnabled,
            _commentIsEnabled,
            _yardFromIsMandatory,
            _supplierToIsMandatory,
            _dateIsMandatory,
            _isReadyToSync,
            PageMode,
            changeSource,
            GetInvokeSource());
        return pageState;
    }

    protected async Task<bool> ValidateMovement()
    {
        _loggerManager.Start();

        var result = await Validate();

        _loggerManager.End();
        return result;
    }

    /// <summary>
    /// Checks mandatory fields in order, yard-from then supplier-to, and stops at the first failure
    /// after showing one message. A selected item whose Id is null counts as missing.
    /// </summary>
    public async Task<bool> Validate()
    {
        _loggerManager.Start();

        if (YardFromIsMandatory)
        {
            if (SelectedYardFrom?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(
                    TranslationService.GetText("group:Mobile_Main;key:OutflowMovementPage_Message_Validation_Information"),
                    TranslationService.GetText("group:Mobile_Main;key:OutflowMovementPage_Message_Validation_YardFromIsMandatory"), 
                    TranslationService.GetText("group:Mobile_Main;key:OutflowMovementPage_Message_Validation_OK"));

                _loggerManager.End();
                return false;
            }
        }

        if (SupplierToIsMandatory)
        {
            if (SelectedSupplierTo?.Id == null)

            {
                await PopupHelper.ShowMessageAsync(
                    TranslationService.GetText("group:Mobile_Main;key:OutflowMovementPage_Message_Validation_Information"),
                    TranslationService.GetText("group:Mobile_Main;key:OutflowMovementPage_Message_Validation_SupplierToIsMandatory"),
                    TranslationService.GetText("group:Mobile_Main;key:OutflowMovementPage_Message_Validation_OK"));
                _loggerManager.End();
                return false;
            }
        }

        _loggerManager.End();
        return true;
    }

    protected MovementInvokeSource GetInvokeSource()
    {
        return _outflowMovementPersistenceLogic.GetInvokeSource();
    }

    /// <summary>
    /// Compares the current value with the baseline for the given source. Dropdowns are compared by
    /// Id, so a different item object with the same Id counts as unchanged. LoadPage always counts
    /// as changed, NotSet never does, and other enum values throw. Assumes the baseline was already
    /// set by LoadPage.
    /// </summary>
    private bool IsChangeSourceValueChanged(MovementChangeSource movementChangeSource)
    {
        bool result = movementChangeSource switch
        {
            MovementChangeSource.NotSet => false,
            MovementChangeSource.SelectedDate => previousOutflowMovementPageState.Date != Date,
            MovementChangeSource.SelectedYardFrom => previousOutflowMovementPageState.SelectedYardFrom?.Id !=
                                                     SelectedYardFrom?.Id,
            MovementChangeSource.SelectedSupplierTo => previousOutflowMovementPageState.SelectedSupplierTo?.Id !=
                                                      SelectedSupplierTo?.Id,
            MovementChangeSource.IsReadyToSync => previousOutflowMovementPageState.IsReadyToSync != IsReadyToSync,
            MovementChangeSource.LoadPage => true,
            _ => throw new ArgumentOutOfRangeException(nameof(movementChangeSource), movementChangeSource, null)
        };
        return result;
    }

    /// <summary>
    /// Delegates to the persistence logic with the snapshot being applied, so the result follows
    /// the current ready-to-sync and page-mode values in it.
    /// </summary>
    private bool GetIsReadyToSyncIsEnabled(OutflowMovementPageState pageState)
    {
        var result = _outflowMovementPersistenceLogic.IsReadyToSyncControlEnabled(pageState);
        return result;
    }
}
