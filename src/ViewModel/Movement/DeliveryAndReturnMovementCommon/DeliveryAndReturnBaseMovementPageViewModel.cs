/*
 * Runs the movement page for deliveries and returns, holding the yard, scaffold, requisition,
 * date, comment and ready-to-sync values. Each control's list, selected item, visibility, enabled
 * state and mandatory state comes from an injected control view logic object, which is handed a
 * DeliveryAndReturnMovementPageState snapshot built from this class's fields. LoadAllProperties
 * fills everything from a given state. UpdateAllProperties runs the same pipeline after a user
 * change and detaches OnChanged while it writes, so recomputed values do not mark the page dirty.
 * Commands react to leaving a control, scanning a scaffold barcode, switching ready-to-sync and
 * deleting. OnChanged keeps IsDirty and the visibility of the movement tabs in step.
 */
using CommonServiceLocator;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.BarcodeScan;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using System.ComponentModel;
using System.Windows.Input;

namespace ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon
{
    public class DeliveryAndReturnBaseMovementPageViewModel : BaseMovementPageViewModel
    {
        /// <summary>
        /// Each control logic object answers, for one control, the source list, selected item,
        /// visibility, enabled state and mandatory state from a page state snapshot.
        /// </summary>
        protected readonly IYardControlViewLogic _yardControlViewLogic;
        protected readonly IRequisitionControlViewLogic _requisitionControlViewLogic;
        protected readonly IScaffoldControlViewLogic _scaffoldControlViewLogic;
        protected readonly IDateControlViewLogic _dateControlViewLogic;
        protected readonly ICommentControlViewLogic _commentControlViewLogic;
        /// <summary>
        /// Decides through IsReadyToSyncControlEnabled whether the ready-to-sync switch can be used
        /// for the current state.
        /// </summary>
        protected readonly IBaseDeliveryAndReturnMovementPersistenceLogic _baseDeliveryAndReturnMovementPersistenceLogic;
        protected readonly IDataInconsistencyCheckerService _dataInconsistencyCheckerService;
        protected readonly IAppSettingsHelper _appSettingsHelper;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly ILemReadyToSyncValidator _lemReadyToSyncValidator;
        private readonly IPermissionService _permissionService;
        private readonly IDataRetentionHelper _dataRetention;

        /// <summary>
        /// Not assigned in this class, but passed into every page state built by GetPageState.
        /// </summary>
        protected string _movementType;
        protected List<DropDownViewModel> _yardList;
        protected List<DropDownViewModel> _scaffoldList;
        protected List<RequisitionViewModel> _requisitionList;
        protected DropDownViewModel _selectedYard;
        protected RequisitionViewModel _selectedRequisition;
        protected DropDownViewModel _selectedScaffold;
        protected DateTime _date;

        /// <summary>
        /// Filled in LoadPage and carried into every page state, so the control logic objects can
        /// see the data retention limit.
        /// </summary>
        private DateTime _dataRetentionDate;
        private DateTime _minimumDateForMovement;
        private DateTime _maximumDateForMovement;
        private DateTime _maximumDate;
        private DateTime _minimumDate;
        /// <summary>
        /// Last accepted date. UnfocusedDateCommand restores it when the user cancels the
        /// out-of-range confirmation, and UpdateSelectedValues resets it whenever values are
        /// reloaded.
        /// </summary>
        private DateTime _previousDate;

        protected string _comment;
        protected bool _isReadyToSync;
        protected bool _isLocalOnly;
        protected bool _yardIsVisible;
        protected bool _scaffoldListIsVisible;
        protected bool _scaffoldIsVisible;
        protected bool _requisitionIsVisible;
        protected bool _isLinkedToWorkPackageVisible;
        protected bool _yardIsEnabled;
        protected bool _scaffoldIsEnabled;
        protected bool _requisitionIsEnabled;
        protected bool _dateIsEnabled;
        protected bool _commentIsEnabled;
        protected bool _isReadyToSyncIsEnabled;
        protected bool _yardIsMandatory;
        protected bool _scaffoldIsMandatory;
        protected bool _requisitionIsMandatory;
        protected bool _dateIsMandatory;
        protected ICommand _clearYardCommand;
        protected ICommand _clearScaffoldCommand;
        protected ICommand _clearRequisitionCommand;

        protected ICommand _doneCommand;
        protected ICommand _scaffoldEntryUnfocused;
        protected ICommand _barcodeScanCommand;
        protected ICommand _deleteCommand;

        private ICommand _switchedReadyToSyncCommand;
        private ICommand _unfocusedYardCommand;
        private ICommand _unfocusedRequisitionCommand;
        private ICommand _unfocusedScaffoldCommand;
        private ICommand _unfocusedDateCommand;

        /// <summary>
        /// Properties whose change marks the page dirty in OnChanged. The entries are compared with
        /// PropertyChangedEventArgs.PropertyName, so they must match the property names exactly.
        /// </summary>
        private readonly List<string> _isDirtyInvokePropertyList = new List<string> { "SelectedYard", "SelectedScaffold", "SelectedRequisition", "Date", "Comment" };

        protected bool _isLoadingData;
        /// <summary>
        /// Snapshot taken by UpdateAllProperties and compared against current values in
        /// IsChangeSourceValueChanged. Until it is first assigned, only the NotSet and LoadPage
        /// change sources avoid reading it.
        /// </summary>
        protected DeliveryAndReturnMovementPageState previousDeliveryAndReturnMovementPageState;

        /// <summary>
        /// Stores the control logic and helper services. The shared navigation, messaging,
        /// translation and movement data services go to the base class and are used here through
        /// its members.
        /// </summary>
        public DeliveryAndReturnBaseMovementPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation,
            IYardControlViewLogic yardControlViewLogic,
            IRequisitionControlViewLogic requisitionControlViewLogic,
            IScaffoldControlViewLogic scaffoldControlViewLogic,
            IDateControlViewLogic dateControlViewLogic,
            ICommentControlViewLogic commentControlViewLogic,
            IMovementDataService movementDataService,
            IMovementTabComponent movementTabComponent,
            IBaseDeliveryAndReturnMovementPersistenceLogic baseDeliveryAndReturnMovementPersistenceLogic,
            IDataInconsistencyCheckerService dataInconsistencyCheckerService,
            IAppSettingsHelper appSettingsHelper,
            IWorkPackageManager workPackageManager,
            ILemReadyToSyncValidator lemReadyToSyncValidator,
            IPermissionService permissionService,
            IDataRetentionHelper dataRetention)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation, movementDataService)
        {
            _yardControlViewLogic = yardControlViewLogic;
            _requisitionControlViewLogic = requisitionControlViewLogic;
            _scaffoldControlViewLogic = scaffoldControlViewLogic;
            _dateControlViewLogic = dateControlViewLogic;
            _commentControlViewLogic = commentControlViewLogic;
            _baseDeliveryAndReturnMovementPersistenceLogic = baseDeliveryAndReturnMovementPersistenceLogic;
            _dataInconsistencyCheckerService = dataInconsistencyCheckerService;
            _appSettingsHelper = appSettingsHelper;
            _workPackageManager = workPackageManager;
            _lemReadyToSyncValidator = lemReadyToSyncValidator;
            _permissionService = permissionService;
            MovementTabComponent = movementTabComponent;
            _dataRetention = dataRetention;
        }

        /// <summary>
        /// Fills every property from one state and forces its ChangeSource to LoadPage. The order
        /// matters. The date range must come before the selected values, because the Date setter
        /// clamps to MinimumDate and MaximumDate. The lists must come before the selected values,
        /// because those are resolved against YardList, RequisitionList and ScaffoldList. Unlike
        /// UpdateAllProperties, it neither detaches OnChanged nor records a previous snapshot.
        /// </summary>
        protected void LoadAllProperties(DeliveryAndReturnMovementPageState pageState)
        {
            pageState.ChangeSource = MovementChangeSource.LoadPage;
            SetDateRange(pageState);
            UpdateCollections(pageState);
            UpdateSelectedValues(pageState);
            UpdateIsVisible(pageState);
            UpdateIsEnabled(pageState);
            UpdateIsMandatory(pageState);
            // RequisitionClearButtonIsVisible is computed from two other properties and has no
            // setter, so it must be announced after those change.
            OnPropertyChanged(nameof(RequisitionClearButtonIsVisible));
        }

        /// <summary>
        /// Recomputes the page after a user change identified by changeSource. It uses two
        /// snapshots: one taken before the lists and selections are refreshed, and one taken after,
        /// for visibility, enabled and mandatory state.
        /// </summary>
        protected void UpdateAllProperties(MovementChangeSource changeSource = MovementChangeSource.NotSet)
        {
            // Skips all work when the value named by the source still equals the previous
            // snapshot. For example, leaving the yard picker with the same yard Id selected
            // changes nothing.
            if (!IsChangeSourceValueChanged(changeSource)) return;

            // Detached so that the Selected*, Date and Comment writes below do not set IsDirty. It
            // is reattached at the end, so any exception in between leaves it detached.
            PropertyChanged -= OnChanged;

            DeliveryAndReturnMovementPageState pageState = GetPageState(changeSource);
            previousDeliveryAndReturnMovementPageState = pageState;

            SetDateRange(pageState);
            UpdateCollections(pageState);
            UpdateSelectedValues(pageState);

            // Rebuilt because the lists and selections may have just changed. Visibility, enabled
            // and mandatory decisions must see the refreshed values, not the ones from before the
            // update.
            pageState = GetPageState(changeSource);
            UpdateIsVisible(pageState);
            UpdateIsEnabled(pageState);
            UpdateIsMandatory(pageState);

            OnPropertyChanged(nameof(RequisitionClearButtonIsVisible));
            // Stored without a change source. The next IsChangeSourceValueChanged call then
            // compares against the values this update produced.
            previousDeliveryAndReturnMovementPageState = GetPageState();
            PropertyChanged += OnChanged;
        }

        /// <summary>
        /// The date logic writes the bounds into pageState, and they are copied into the
        /// properties. Each property setter also raises Date so the picker re-reads its value.
        /// </summary>
        private void SetDateRange(DeliveryAndReturnMovementPageState pageState)
        {
            _dateControlViewLogic.SetDateRange(pageState);
            MinimumDate = pageState.MinimumDate;
            MaximumDate = pageState.MaximumDate;
        }

        protected void UpdateCollections(DeliveryAndReturnMovementPageState pageState)
        {
            YardList = _yardControlViewLogic.GetControlSourceData(pageState);
            ScaffoldList = _scaffoldControlViewLogic.GetControlSourceData(pageState);
            RequisitionList = _requisitionControlViewLogic.GetControlSourceData(pageState);
        }

        protected void UpdateSelectedValues(DeliveryAndReturnMovementPageState pageState)
        {
            SelectedYard = GetItem(_yardControlViewLogic.GetControlSelectedItem(pageState), YardList);
            SelectedRequisition = GetItem(_requisitionControlViewLogic.GetControlSelectedItem(pageState), RequisitionList);
            SelectedScaffold = GetItem(_scaffoldControlViewLogic.GetControlSelectedItem(pageState), ScaffoldList);
            // Goes through the Date setter, so the value is clamped to the bounds that
            // SetDateRange has just set.
            Date = _dateControlViewLogic.GetControlValue(pageState);
            // Records the loaded date as the value a cancelled date confirmation falls back to.
            _previousDate = Date;
            // The setter also refreshes DeleteButtonIsVisible and SaveButtonIsVisible.
            IsReadyToSync = pageState.IsReadyToSync;
            Comment = pageState.Comment;
        }

        protected void UpdateIsVisible(DeliveryAndReturnMovementPageState pageState)
        {
            YardIsVisible = _yardControlViewLogic.GetControlIsVisible(pageState);
            RequisitionIsVisible = _requisitionControlViewLogic.GetControlIsVisible(pageState);
            ScaffoldIsVisible = _scaffoldControlViewLogic.GetControlIsVisible(pageState);
        }

        protected void UpdateIsEnabled(DeliveryAndReturnMovementPageState pageState)
        {
            YardIsEnabled = _yardControlViewLogic.GetControlIsEnabled(pageState);
            RequisitionIsEnabled = _requisitionControlViewLogic.GetControlIsEnabled(pageState);
            ScaffoldIsEnabled = _scaffoldControlViewLogic.GetControlIsEnabled(pageState);
            DateIsEnabled = _dateControlViewLogic.GetControlIsEnabled(pageState);
            CommentIsEnabled = _commentControlViewLogic.GetControlIsEnabled(pageState);
            // Delegates to the persistence logic rather than to a control logic object, unlike the
            // other enabled flags.
            IsReadyToSyncIsEnabled = GetIsReadyToSyncIsEnabled(pageState);
        }

        protected void UpdateIsMandatory(DeliveryAndReturnMovementPageState pageState)
        {
            YardIsMandatory = _yardControlViewLogic.GetControlIsMandatory(pageState);
            RequisitionIsMandatory = _requisitionControlViewLogic.GetControlIsMandatory(pageState);
            ScaffoldIsMandatory = _scaffoldControlViewLogic.GetControlIsMandatory(pageState);
        }

        /// <summary>
        /// Created on first read so bindings never see null. GetPageState reads the backing field,
        /// not this getter, so a state built before the list is read or assigned carries null. The
        /// same holds for ScaffoldList and RequisitionList.
        /// </summary>
        public List<DropDownViewModel> YardList
        {
            get => _yardList ??= new List<DropDownViewModel>();
            protected set => SetProperty(ref _yardList, value);
        }

        public List<DropDownViewModel> ScaffoldList
        {
            get => _scaffoldList ??= new List<DropDownViewModel>();
            protected set => SetProperty(ref _scaffoldList, value);
        }

        public List<RequisitionViewModel> RequisitionList
        {
            get => _requisitionList ??= new List<RequisitionViewModel>();
            protected set => SetProperty(ref _requisitionList, value);
        }

        public DropDownViewModel SelectedYard
        {
            get => _selectedYard;
            set => SetProperty(ref _selectedYard, value);
        }

        public RequisitionViewModel SelectedRequisition
        {
            get => _selectedRequisition;
            set => SetProperty(ref _selectedRequisition, value);
        }

        public DropDownViewModel SelectedScaffold
        {
            get => _selectedScaffold;
            set => SetProperty(ref _selectedScaffold, value);
        }

        /// <summary>
        /// The setter substitutes DateTime.Now for DateTime.MinValue without clamping it. Every
        /// other value is clamped into the range from MinimumDate to MaximumDate. For example, with
        /// MaximumDate set to tomorrow, a value three days ahead is stored as tomorrow. While both
        /// bounds are still default, any other value clamps to DateTime.MinValue, so the bounds
        /// must be set before Date.
        /// </summary>
        public DateTime Date
        {
            get => _date;
            set
            {
                if (value == DateTime.MinValue)
                {
                    SetProperty(ref _date, DateTime.Now);
                    return;
                }

                var checkedDateTimeValue = value < MinimumDate ? MinimumDate : value > MaximumDate ? MaximumDate : value;

                SetProperty(ref _date, checkedDateTimeValue);
            }
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        /// <summary>
        /// SaveButtonIsVisible and DeleteButtonIsVisible depend on this flag but have no setters,
        /// so they are raised here.
        /// </summary>
        public bool IsReadyToSync
        {
            get => _isReadyToSync;
            set
            {
                SetProperty(ref _isReadyToSync, value);
                OnPropertyChanged(nameof(DeleteButtonIsVisible));
                OnPropertyChanged(nameof(SaveButtonIsVisible));
            }
        }

        /// <summary>
        /// Raises Date so a bound picker refreshes, but it does not re-clamp the stored date. A
        /// date already outside a narrowed range stays there until Date is set again. The same
        /// applies to MaximumDate.
        /// </summary>
        public DateTime MinimumDate
        {
            get => _minimumDate;
            set
            {
                SetProperty(ref _minimumDate, value);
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

        public bool IsLinkedToWorkPackageVisible
        {
            get => _isLinkedToWorkPackageVisible;
            set => SetProperty(ref _isLinkedToWorkPackageVisible, value);
        }

        /// <summary>
        /// Save is shown only for an editable movement that is not yet ready to sync. It is
        /// refreshed through the IsReadyToSync setter.
        /// </summary>
        public bool SaveButtonIsVisible => !IsReadOnly && !IsReadyToSync;

        /// <summary>
        /// Delete is shown only when editing a movement that is not yet ready to sync.
        /// </summary>
        public bool DeleteButtonIsVisible => IsEdit && !IsReadyToSync;

        public bool YardIsVisible
        {
            get => _yardIsVisible;
            set => SetProperty(ref _yardIsVisible, value);
        }

        public bool RequisitionIsVisible
        {
            get => _requisitionIsVisible;
            set => SetProperty(ref _requisitionIsVisible, value);
        }

        /// <summary>
        /// True only when the requisition control is both enabled and visible. It is raised
        /// explicitly by LoadAllProperties and UpdateAllProperties.
        /// </summary>
        public bool RequisitionClearButtonIsVisible => RequisitionIsEnabled && RequisitionIsVisible;

        public bool ScaffoldIsVisible
        {
            get => _scaffoldIsVisible;
            set => SetProperty(ref _scaffoldIsVisible, value);
        }

        /// <summary>
        /// Not driven by the control logic. In this class only ScaffoldEntryUnfocused writes it,
        /// setting it to false.
        /// </summary>
        public bool ScaffoldListIsVisible
        {
            get => _scaffoldListIsVisible;
            set => SetProperty(ref _scaffoldListIsVisible, value);
        }

        public bool YardIsEnabled
        {
            get => _yardIsEnabled;
            set => SetProperty(ref _yardIsEnabled, value);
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

        public bool IsReadyToSyncIsEnabled
        {
            get => _isReadyToSyncIsEnabled;
            set => SetProperty(ref _isReadyToSyncIsEnabled, value);
        }

        public bool YardIsMandatory
        {
            get => _yardIsMandatory;
            set => SetProperty(ref _yardIsMandatory, value);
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

        /// <summary>
        /// OnChanged sets its TabsAreVisible flag to match whether a saved movement is current and
        /// whether there are unsaved edits.
        /// </summary>
        public IMovementTabComponent MovementTabComponent { get; }

        /// <summary>
        /// Each command is created on first access and cached in its field. In read-only mode it
        /// does nothing. Otherwise it saves first and then refreshes the page. The refresh only
        /// runs if IsReadyToSync now differs from the previous snapshot.
        /// </summary>
        public ICommand SwitchedReadyToSyncCommand
        {
            get
            {
                return _switchedReadyToSyncCommand ??= CommandFactory.CreateCommand(() =>
                {
                    Operation.UserActionAsync(async () =>
                    {
                        if (PageMode == PageMode.ReadOnly)
                        {
                            return;
                        }

                        await SaveMovement();
                        UpdateAllProperties(MovementChangeSource.IsReadyToSync);
                    });
                });
            }
        }

        /// <summary>
        /// Refreshes the controls that depend on the yard once the picker loses focus.
        /// UpdateAllProperties skips the work when the yard Id is unchanged.
        /// </summary>
        public ICommand UnfocusedYardCommand
        {
            get
            {
                return _unfocusedYardCommand ??= CommandFactory.CreateCommand(() =>
                {
                    Operation.UserAction(() =>
                    {
                        UpdateAllProperties(MovementChangeSource.SelectedYard);
                    });
                });
            }
        }

        /// <summary>
        /// Same as the yard case, keyed on the requisition Id.
        /// </summary>
        public ICommand UnfocusedRequisitionCommand
        {
            get
            {
                return _unfocusedRequisitionCommand ??= CommandFactory.CreateCommand(() =>
                {
                    Operation.UserAction(() =>
                    {
                        UpdateAllProperties(MovementChangeSource.SelectedRequisition);
                    });
                });
            }
        }

        /// <summary>
        /// Same as the yard case, keyed on the scaffold Id.
        /// </summary>
        public ICommand UnfocusedScaffoldCommand
        {
            get
            {
                return _unfocusedScaffoldCommand ??= CommandFactory.CreateCommand(() =>
                {
                    Operation.UserAction(() =>
                    {
                        UpdateAllProperties(MovementChangeSource.SelectedScaffold);
                    });
                });
            }
        }

        /// <summary>
        /// Asks for confirmation when the date falls outside the usual window, then refreshes the
        /// page.
        /// </summary>
        public ICommand UnfocusedDateCommand
        {
            get
            {
                return _unfocusedDateCommand ??= CommandFactory.CreateCommand(() =>
                {
                    Operation.UserActionAsync(async () =>
                    {
                        // Compares date parts only, so any time on a later day than today counts
                        // as too late. For example, tomorrow is allowed by MaximumDate but still
                        // prompts.
                        var movedOutBFS = Date.Date > DateTime.Today;
                        // Compares against midnight seven days ago. A date seven days back at any
                        // time passes; eight or more days back prompts.
                        var movedOutOFS = Date < DateTime.Today.AddDays(-7);

                        bool success = true;
                        if (movedOutBFS)
                        {
                            success = await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Confirmation"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_DateTooLate_Message"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_OK"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Cancel"));
                        }
                        else if (movedOutOFS)
                        {
                            success = await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Confirmation"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_DateTooEarly_Message"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_OK"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Cancel"));
                        }

                        // A cancelled prompt puts back the last accepted date, and the Date setter
                        // clamps it to the current range. If nothing was asked, success stays
                        // true.
                        if (!success)
                        {
                            Date = _previousDate;
                        }

                        // Either the confirmed new date or the restored one becomes the baseline
                        // for the next check.
                        _previousDate = Date;

                        // When the date was restored and equals the snapshot, UpdateAllProperties
                        // returns without changes.
                        UpdateAllProperties(MovementChangeSource.SelectedDate);
                    });
                });
            }
        }

        /// <summary>
        /// Hides the scaffold suggestion list when the scaffold entry loses focus.
        /// </summary>
        public ICommand ScaffoldEntryUnfocused
        {
            get
            {
                return _scaffoldEntryUnfocused ??= CommandFactory.CreateCommand(() =>
                {
                    Operation.UserAction(() =>
                    {
                        ScaffoldListIsVisible = false;
                    });
                });
            }
        }

        /// <summary>
        /// Opens the barcode scan page only when camera permission is granted. Otherwise it ends
        /// the log scope and stops.
        /// </summary>
        public ICommand BarcodeScanCommand
        {
            get
            {
                return _barcodeScanCommand ??= CommandFactory.CreateCommand(() =>
                {
                    Operation.UserActionAsync(async () =>
                    {
                        if (!await _permissionService.CheckCameraPermissionGrantedAsync())
                        {
                            _loggerManager.End();
                            return;
                        }

                        // Subscribes before navigating so the scanned label reaches
                        // SelectScaffold. SelectScaffold removes this subscription again on every
                        // path.
                        MessagingHelper.Subscribe<BarcodeScanPageViewModel, string>(this, MessagesTypes.ListItemSelected, SelectScaffold);
                        await NavigationService.PushViewAsync(typeof(BarcodeScanPageViewModel), true);
                    });
                });
            }
        }

        /// <summary>
        /// Works only in edit mode. After the user confirms, it deletes the current movement and
        /// then leaves through OnBackButton, which also clears the current movement Id.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ??= CommandFactory.CreateCommand(() =>
                {
                    Operation.UserActionAsync(async () =>
                    {
                        if (PageMode == PageMode.Edit)
                        {
                            var result = await PopupHelper.ShowConfirmAsync(
                                TranslationService.GetText("group:Mobile_Movement;key:MovementPage_Message_Delete_Confirmation"),
                                TranslationService.GetText("group:Mobile_Movement;key:MovementPage_Message_Delete_AreYouSureToDeleteMovementAndAllRelatedData"),
                                TranslationService.GetText("group:Mobile_Movement;key:MovementPage_Message_Delete_OK"),
                                TranslationService.GetText("group:Mobile_Movement;key:MovementPage_Message_Delete_Cancel"));

                            if (result)
                            {
                                await _movementDataService.DeleteCurrent();
                                await OnBackButton();
                            }
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Loads the data retention date and sets the picker range from that date to one day after
        /// now. MaximumDate is assigned before MinimumDate, and each raises Date.
        /// </summary>
        protected override async Task LoadPage()
        {
            _loggerManager.Start();

            _dataRetentionDate = await _dataRetention.GetDataRetentionDate();
            MaximumDate = DateTime.Now.AddDays(1);
            MinimumDate = await _dataRetention.GetDataRetentionDate();
            _maximumDateForMovement = DateTime.Now.AddDays(1);
            _minimumDateForMovement = await _dataRetention.GetDataRetentionDate();

            _loggerManager.End();
        }

        /// <summary>
        /// A movement that is ready to sync is treated as having no pending edits when leaving.
        /// </summary>
        public override async Task OnBackButton()
        {
            _loggerManager.Start();

            if (IsReadyToSync)
            {
                IsDirty = false;
            }

            // Clears the current movement Id after handing it to PutToBucketCurrentId, so later
            // pages do not see this movement as current.
            PutToBucketCurrentId();
            _movementDataService.SetCurrentId(null);

            // Re-checks the ready-to-sync state of the current work package after an editable
            // movement page closes. Read-only pages skip this.
            if (_workPackageManager.CurrentId != null && PageMode != PageMode.ReadOnly)
            {
                await _lemReadyToSyncValidator.CheckMovement(_workPackageManager.CurrentId);
            }

            _loggerManager.End();
            await base.OnBackButton();
        }

        /// <summary>
        /// Default that reports invalid. Derived pages supply the real validation.
        /// </summary>
        protected virtual async Task<bool> ValidateMovement()
        {
            return false;
        }

        /// <summary>
        /// Default that reports invalid without showing messages. Derived pages override it.
        /// </summary>
        protected virtual bool ValidateMovementWithoutMessages()
        {
            return false;
        }

        /// <summary>
        /// Base behaviour only clears IsDirty. SwitchedReadyToSyncCommand calls this before
        /// refreshing the page.
        /// </summary>
        protected virtual async Task SaveMovement()
        {
            IsDirty = false;
        }

        /// <summary>
        /// Marks the page dirty when a tracked property changes outside read-only mode. Whenever
        /// IsDirty itself changes, it recomputes tab visibility.
        /// </summary>
        protected void OnChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PageMode != PageMode.ReadOnly && e.PropertyName != nameof(IsDirty) && _isDirtyInvokePropertyList.Contains(e.PropertyName))
            {
                IsDirty = true;
            }

            if (e.PropertyName == nameof(IsDirty))
            {
                // With no current movement (for example, one not yet saved), the tabs stay hidden
                // whatever IsDirty is.
                if (_movementDataService.CurrentId == null)
                {
                    MovementTabComponent.TabsAreVisible = false;
                    return;
                }

                // Tabs are shown only while there are no unsaved edits.
                MovementTabComponent.TabsAreVisible = !IsDirty;
            }
        }
        
        /// <summary>
        /// Builds the snapshot from backing fields rather than property getters. The lists may
        /// therefore be null, and no lazy list is created here. It also adds the page mode, the
        /// given change source and the invoke source from derived pages.
        /// </summary>
        protected DeliveryAndReturnMovementPageState GetPageState(MovementChangeSource changeSource = MovementChangeSource.NotSet)
        {
            return new DeliveryAndReturnMovementPageState(
                _dataRetentionDate,
                _movementType,
                _yardList,
                _scaffoldList,
                _requisitionList,
                _selectedYard,
                _selectedScaffold,
                _selectedRequisition,
                _date,
                _comment,
                _yardIsVisible,
                _scaffoldIsVisible,
                _requisitionIsVisible,
                _scaffoldListIsVisible,
                _yardIsEnabled,
                _scaffoldIsEnabled,
                _requisitionIsEnabled,
                _dateIsEnabled,
                _commentIsEnabled,
                _yardIsMandatory,
                _scaffoldIsMandatory,
                _requisitionIsMandatory,
                _dateIsMandatory,
                _isReadyToSync,
                PageMode,
                changeSource,
                GetInvokeSource());
        }

        /// <summary>
        /// Derived pages override this to tell the control logic where the change came from.
        /// </summary>
        protected virtual MovementInvokeSource GetInvokeSource()
        {
            return MovementInvokeSource.NotSet;
        }

        /// <summary>
        /// Handles a scanned scaffold label. An empty label only ends the subscription. A label
        /// found in ScaffoldList selects that scaffold, marks the page dirty and refreshes the
        /// page. An unknown label shows a not-found message that includes the label.
        /// </summary>
        protected void SelectScaffold(object sender, string scaffoldLabel)
        {
            _loggerManager.Start();
            Operation.ExecAsync(async () =>
            {
                if (!string.IsNullOrEmpty(scaffoldLabel))
                {
                    var scaffold = ScaffoldList.FirstOrDefault(x => x.Label == scaffoldLabel);

                    if (scaffold != null)
                    {
                        // Set explicitly so the scanned selection counts as an edit, whether or
                        // not OnChanged is attached at this moment.
                        IsDirty = true;
                        SelectedScaffold = scaffold;
                        UpdateAllProperties(MovementChangeSource.SelectedScaffold);
                    }
                    else
                    {
                        await PopupHelper.ShowMessageAsync(
                                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_ScaffoldNotFound_InformationTitle"),
                                string.Format(TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_ScaffoldNotFound_Scaffold{0}NotFound"), scaffoldLabel),
                                TranslationService.GetText("group:Mobile_TimeRecording;key:WorkPackagePage_Message_ScaffoldNotFound_OK"));
                    }
                }

                // Runs on every path, so a later scan subscribes afresh instead of leaving this
                // handler attached.
                MessagingHelper.Unsubscribe<BarcodeScanPageViewModel, string>(this, MessagesTypes.ListItemSelected);
            });
            _loggerManager.End();
        }

        /// <summary>
        /// Tells UpdateAllProperties whether the value named by the source differs from the
        /// previous snapshot. Selections are compared by Id with null propagation, so two null
        /// selections count as unchanged. LoadPage always counts as changed, NotSet never does, and
        /// any other value throws.
        /// </summary>
        private bool IsChangeSourceValueChanged(MovementChangeSource movementChangeSource)
        {
            return movementChangeSource switch
            {
                MovementChangeSource.NotSet => false,
                MovementChangeSource.SelectedDate => previousDeliveryAndReturnMovementPageState.Date != Date,
                MovementChangeSource.SelectedYard => previousDeliveryAndReturnMovementPageState.SelectedYard?.Id != SelectedYard?.Id,
                MovementChangeSource.SelectedScaffold => previousDeliveryAndReturnMovementPageState.SelectedScaffold?.Id != SelectedScaffold?.Id,
                MovementChangeSource.SelectedRequisition => previousDeliveryAndReturnMovementPageState.SelectedRequisition?.Id != SelectedRequisition?.Id,
                MovementChangeSource.IsReadyToSync => previousDeliveryAndReturnMovementPageState.IsReadyToSync != IsReadyToSync,
                MovementChangeSource.LoadPage => true,
                _ => throw new ArgumentOutOfRangeException(nameof(movementChangeSource), movementChangeSource, null)
            };
        }
        
        /// <summary>
        /// Wraps the persistence logic so UpdateIsEnabled treats this flag like the control flags.
        /// </summary>
        private bool GetIsReadyToSyncIsEnabled(DeliveryAndReturnMovementPageState pageState)
        {
            return _baseDeliveryAndReturnMovementPersistenceLogic.IsReadyToSyncControlEnabled(pageState);
        }
    }
}
