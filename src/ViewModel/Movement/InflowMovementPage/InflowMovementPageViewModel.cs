/*
 * Drives the editing page for an inflow movement, which records a supplier source, a destination
 * yard, a date, a comment, a delivery number and a PO number. On first load the persistence logic
 * is initialised and supplies an initial page state, and the page's properties are filled from it.
 * Afterwards, after each relevant user edit, the view model builds a fresh InflowMovementPageState
 * snapshot from its fields and asks per-control logic objects for lists, selected values,
 * visibility, enabled and mandatory flags. A change handler marks the page dirty and toggles the
 * movement tabs. Saving validates the mandatory selections first, then hands a snapshot to the
 * persistence logic.
 */
using System.ComponentModel;
using System.Windows.Input;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow;
using Telerik.Maui;
using ZalreTia.Interfaces.Consts;
using System.Runtime;

namespace ZalreTia.ViewModel.Movement.InflowMovementPage
{
    public class InflowMovementPageViewModel : BaseMovementPageViewModel
    {
        #region Injected properties

        /// <summary>
        /// Per-control logic objects; each is handed a page-state snapshot and answers one
        /// control's data, value and flags.
        /// </summary>
        protected readonly IInflowSupplierFromControlViewLogic _supplierFromControlViewLogic;
        protected readonly IInflowYardToControlViewLogic _yardToControlViewLogic;
        protected readonly IInflowDateControlViewLogic _inflowDateControlViewLogic;
        protected readonly IInflowCommentControlViewLogic _inflowCommentControlViewLogic;
        protected readonly IInflowDeliveryNumberControlViewLogic _inflowDeliveryNumberControlViewLogic;
        protected readonly IInflowPONumberControlViewLogic _inflowPONumberControlViewLogic;
        protected readonly IInflowMovementPersistenceLogic _inflowMovementPersistenceLogic;
        protected readonly IDataInconsistencyCheckerService _dataInconsistencyCheckerService;
        protected readonly IAppSettingsHelper _appSettingsHelper;

        /// <summary>
        /// Holds the same injected instance as _inflowMovementPersistenceLogic, because both are
        /// assigned from one constructor parameter.
        /// </summary>
        private readonly IInflowMovementPersistenceLogic _inflowPersistenceLogic;

        private readonly IConstService _consts;

        private readonly IWorkPackageManager _workPackageManager;

        private readonly ILemReadyToSyncValidator _lemReadyToSyncValidator;

        private readonly IPermissionService _permissionService;

        private readonly IDataRetentionHelper _dataRetention;

        #endregion

        #region Protected fields

        /// <summary>
        /// Set once in the constructor to the INFLOW movement type and passed into every page-state
        /// snapshot.
        /// </summary>
        protected string _movementType;

        protected List<DropDownViewModel> _supplierFromList;
        protected List<DropDownViewModel> _yardToList;
        protected DropDownViewModel _selectedSupplierFrom;
        protected DropDownViewModel _selectedYardTo;
        protected DateTime _date;
        /// <summary>
        /// Cached by LoadPage so that GetPageState can put the retention date into every snapshot
        /// without awaiting the helper again.
        /// </summary>
        private DateTime _dataRetentionDate;

        private DateTime _maximumDate;

        private DateTime _minimumDate;

        /// <summary>
        /// Last accepted date; UnfocusedDateCommand restores it when the user declines the
        /// confirmation for a far-off date.
        /// </summary>
        private DateTime _previousDate;
        protected string _comment;
        protected string _deliveryNumber;
        protected string _pONumber;

        protected bool _isReadyToSync;
        protected bool _isLocalOnly;
        protected bool _supplierFromIsVisible;
        protected bool _yardToIsVisible;
        protected bool _isLinkedToWorkPackageVisible;
        protected bool _supplierFromIsEnabled;
        protected bool _yardToIsEnabled;
        protected bool _dateIsEnabled;
        protected bool _commentIsEnabled;
        protected bool _deliveryNumberIsEnabled;
        protected bool _pONumberIsEnabled;
        protected bool _isReadyToSyncIsEnabled;
        protected bool _supplierFromIsMandatory;
        protected bool _yardToIsMandatory;
        protected bool _dateIsMandatory;
        protected ICommand _clearSupplierFromCommand;
        protected ICommand _clearYardToCommand;
        protected ICommand _doneCommand;
        protected ICommand _deleteCommand;

        /// <summary>
        /// Only changes to these user-editable values mark the page dirty in OnChanged; visibility,
        /// enabled and ready-to-sync flags are left out.
        /// </summary>
        private readonly List<string> _isDirtyInvokePropertyList = new List<string> { nameof(SelectedSupplierFrom), nameof(SelectedYardTo), nameof(Date), nameof(Comment), nameof(DeliveryNumber), nameof(PONumber) };

        private bool _isReadyToSyncIsVisible;
        private ICommand _switchedReadyToSyncCommand;

        #endregion

        #region Constructors

        public InflowMovementPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation,
            IInflowSupplierFromControlViewLogic inflowSupplierFromControlViewLogic,
            IInflowYardToControlViewLogic inflowYardToControlViewLogic,
            IInflowMovementPersistenceLogic inflowMovementPersistenceLogic,
            IInflowDateControlViewLogic inflowDateControlViewLogic,
            IInflowCommentControlViewLogic inflowCommentControlViewLogic,
            IMovementDataService movementDataService,
            IConstService consts,
            IMovementTabComponent movementTabComponent,
            IDataInconsistencyCheckerService dataInconsistencyCheckerService,
            IAppSettingsHelper appSettingsHelper,
            IWorkPackageManager workPackageManager,
            ILemReadyToSyncValidator lemReadyToSyncValidator,
            IPermissionService permissionService,
            IDataRetentionHelper dataRetention,
            IInflowDeliveryNumberControlViewLogic inflowDeliveryNumberControlViewLogic,
            IInflowPONumberControlViewLogic inflowPoNumberControlViewLogic
        ) : base(
            navigationService,
            commandFactory,
            popupHelper,
            messagingHelper,
            loggerManager,
            translationService,
            operation,
            movementDataService
            )
        {
            _inflowPersistenceLogic = inflowMovementPersistenceLogic;
            _supplierFromControlViewLogic = inflowSupplierFromControlViewLogic;
            _yardToControlViewLogic = inflowYardToControlViewLogic;
            _inflowDateControlViewLogic = inflowDateControlViewLogic;
            _inflowCommentControlViewLogic = inflowCommentControlViewLogic;
            _inflowDeliveryNumberControlViewLogic = inflowDeliveryNumberControlViewLogic;
            _dataInconsistencyCheckerService = dataInconsistencyCheckerService;
            _appSettingsHelper = appSettingsHelper;
            _inflowPONumberControlViewLogic = inflowPoNumberControlViewLogic;
            _workPackageManager = workPackageManager;
            _lemReadyToSyncValidator = lemReadyToSyncValidator;
            _permissionService = permissionService;

            _inflowMovementPersistenceLogic = inflowMovementPersistenceLogic;
            _consts = consts;

            // Fixes the movement type for this page; GetPageState copies it into each snapshot.
            _movementType = _consts.MovementType.INFLOW;
            MovementTabComponent = movementTabComponent;
            _dataRetention = dataRetention;
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Fills every property from a given state on first load. ChangeSource is forced to
        /// LoadPage so the control logics treat it as a full load. Unlike UpdateAllProperties, it
        /// neither re-reads the state nor detaches OnChanged; LoadPage attaches the handler only
        /// afterwards.
        /// </summary>
        protected void LoadAllProperties(InflowMovementPageState pageState)
        {
            pageState.ChangeSource = MovementChangeSource.LoadPage;
            // The date range must be set before UpdateSelectedValues assigns Date, because the
            // Date setter clamps against MinimumDate and MaximumDate.
            SetDateRange(pageState);
            UpdateCollections(pageState);
            UpdateSelectedValues(pageState);
            UpdateIsVisible(pageState);
            UpdateIsEnabled(pageState);
            UpdateIsMandatory(pageState);
        }

        /// <summary>
        /// Recomputes the page after one user change. It does nothing unless the named source
        /// really differs from the last snapshot, so a call with the default NotSet returns at
        /// once. OnChanged is detached for the whole run so the many programmatic assignments do
        /// not mark the page dirty, and it is attached again at the end.
        /// </summary>
        protected void UpdateAllProperties(MovementChangeSource changeSource = MovementChangeSource.NotSet)
        {
            if (!IsChangeSourceValueChanged(changeSource))
            {
                return;
            }
            PropertyChanged -= OnChanged;
            var pageState = GetPageState(changeSource);
            // The first snapshot is stored before anything is updated, so the snapshot taken
            // afterwards is the one the next change is compared against.
            previousInflowMovementPageState = pageState;
            SetDateRange(pageState);
            UpdateCollections(pageState);
            UpdateSelectedValues(pageState);
            // Re-read after the selected values change, so visibility, enabled and mandatory flags
            // are worked out from the values just set rather than from the stale first snapshot.
            pageState = GetPageState(changeSource);
            UpdateIsVisible(pageState);
            UpdateIsEnabled(pageState);
            UpdateIsMandatory(pageState);
            // Taken with NotSet as the change source; this is the baseline that
            // IsChangeSourceValueChanged compares against on the next edit.
            previousInflowMovementPageState = GetPageState();
            PropertyChanged += OnChanged;
        }

        /// <summary>
        /// The date logic writes the bounds into the state, and they are then copied into the bound
        /// properties.
        /// </summary>
        private void SetDateRange(InflowMovementPageState pageState)
        {
            _inflowDateControlViewLogic.SetDateRange(pageState);
            MinimumDate = pageState.MinimumDate;
            MaximumDate = pageState.MaximumDate;
        }

        /// <summary>
        /// Must run before UpdateSelectedValues, which looks up the selected items in these freshly
        /// loaded lists.
        /// </summary>
        protected void UpdateCollections(InflowMovementPageState pageState)
        {
            SupplierFromList = _supplierFromControlViewLogic.GetControlSourceData(pageState);
            YardToList = _yardToControlViewLogic.GetControlSourceData(pageState);
        }

        /// <summary>
        /// Each dropdown's selection comes from its logic and is resolved with GetItem against the
        /// list just loaded. _previousDate is taken after Date is assigned, so it holds the clamped
        /// value, not the raw one.
        /// </summary>
        protected void UpdateSelectedValues(InflowMovementPageState pageState)
        {
            SelectedSupplierFrom = GetItem(_supplierFromControlViewLogic.GetControlSelectedItem(pageState), SupplierFromList);
            SelectedYardTo = GetItem(_yardToControlViewLogic.GetControlSelectedItem(pageState), YardToList);
            Date = _inflowDateControlViewLogic.GetControlValue(pageState);
            DeliveryNumber = _inflowDeliveryNumberControlViewLogic.GetControlValue(pageState);
            PONumber = _inflowPONumberControlViewLogic.GetControlValue(pageState);
            _previousDate = Date;
            IsReadyToSync = pageState.IsReadyToSync;
            Comment = pageState.Comment;
        }

        protected void UpdateIsVisible(InflowMovementPageState pageState)
        {
            SupplierFromIsVisible = _supplierFromControlViewLogic.GetControlIsVisible(pageState);
            YardToIsVisible = _yardToControlViewLogic.GetControlIsVisible(pageState);
        }

        protected void UpdateIsEnabled(InflowMovementPageState pageState)
        {
            SupplierFromIsEnabled = _supplierFromControlViewLogic.GetControlIsEnabled(pageState);
            YardToIsEnabled = _yardToControlViewLogic.GetControlIsEnabled(pageState);
            DateIsEnabled = _inflowDateControlViewLogic.GetControlIsEnabled(pageState);
            CommentIsEnabled = _inflowCommentControlViewLogic.GetControlIsEnabled(pageState);
            DeliveryNumberIsEnabled = _inflowDeliveryNumberControlViewLogic.GetControlIsEnabled(pageState);
            PONumberIsEnabled = _inflowPONumberControlViewLogic.GetControlIsEnabled(pageState);
            IsReadyToSyncIsEnabled = GetIsReadyToSyncIsEnabled(pageState);
        }

        protected void UpdateIsMandatory(InflowMovementPageState pageState)
        {
            SupplierFromIsMandatory = _supplierFromControlViewLogic.GetControlIsMandatory(pageState);
            YardToIsMandatory = _yardToControlViewLogic.GetControlIsMandatory(pageState);
        }
        #endregion

        #region Public properties
        public List<DropDownViewModel> SupplierFromList
        {
            // Lazily replaces a null list with an empty one, so bindings never see null; the
            // backing field itself can still be null until a list is first assigned.
            get => _supplierFromList ?? (_supplierFromList = new List<DropDownViewModel>());
            protected set => SetProperty(ref _supplierFromList, value);
        }

        public List<DropDownViewModel> YardToList
        {
            get => _yardToList ?? (_yardToList = new List<DropDownViewModel>());
            protected set => SetProperty(ref _yardToList, value);
        }

        public DropDownViewModel SelectedSupplierFrom
        {
            get => _selectedSupplierFrom;
            set => SetProperty(ref _selectedSupplierFrom, value);
        }

        public DropDownViewModel SelectedYardTo
        {
            get => _selectedYardTo;
            set => SetProperty(ref _selectedYardTo, value);
        }

        /// <summary>
        /// Stores DateTime.Now instead of DateTime.MinValue and otherwise clamps into [MinimumDate,
        /// MaximumDate]. For example, with MaximumDate at now plus one day, a value three days
        /// ahead is stored as MaximumDate.
        /// </summary>
        public DateTime Date
        {
            get => _date;
            set
            {
                // DateTime.MinValue is treated as 'no date', for example a default(DateTime)
                // coming from the date logic.
                if (value == DateTime.MinValue)
                {
                    SetProperty(ref _date, DateTime.Now);
                }
                else
                {
                    // The clamp uses whatever bounds are current at the time of assignment, which
                    // is why the bounds are always set first.
                    var newMovementDate = value < MinimumDate ? MinimumDate : (value > MaximumDate ? MaximumDate : value);
                    SetProperty(ref _date, newMovementDate);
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

        /// <summary>
        /// SaveButtonIsVisible and DeleteButtonIsVisible are computed from this flag and have no
        /// setter, so their change notifications are raised here by hand.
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
        /// Raises a change notification for Date so a bound picker re-reads it; the stored _date is
        /// not re-clamped here.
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
        /// Hidden in read-only mode and once the movement is marked ready to sync.
        /// </summary>
        public bool SaveButtonIsVisible => !IsReadOnly && !IsReadyToSync;

        /// <summary>
        /// Offered only for an existing movement being edited, and not once it is ready to sync.
        /// </summary>
        public bool DeleteButtonIsVisible => IsEdit && !IsReadyToSync;
        public bool SupplierFromIsVisible
        {
            get => _supplierFromIsVisible;
            set => SetProperty(ref _supplierFromIsVisible, value);
        }
        public bool YardToIsVisible
        {
            get => _yardToIsVisible;
            set => SetProperty(ref _yardToIsVisible, value);
        }
        public bool SupplierFromIsEnabled
        {
            get => _supplierFromIsEnabled;
            set => SetProperty(ref _supplierFromIsEnabled, value);
        }

        public bool YardToIsEnabled
        {
            get => _yardToIsEnabled;
            set => SetProperty(ref _yardToIsEnabled, value);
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

        public bool SupplierFromIsMandatory
        {
            get => _supplierFromIsMandatory;
            set => SetProperty(ref _supplierFromIsMandatory, value);
        }

        public bool YardToIsMandatory
        {
            get => _yardToIsMandatory;
            set => SetProperty(ref _yardToIsMandatory, value);
        }

        public bool DateIsMandatory
        {
            get => _dateIsMandatory;
            set => SetProperty(ref _dateIsMandatory, value);
        }
        public bool IsNewMode { get; protected set; }

        protected bool _isLoadingData;
        public bool IsLoadingData
        {
            get => _isLoadingData;
            set => SetProperty(ref _isLoadingData, value);
        }

        public IMovementTabComponent MovementTabComponent { get; }

        /// <summary>
        /// In read-only mode Done only navigates back. Otherwise it marks the page dirty, refreshes
        /// the mandatory flags from the current values and saves. If validation fails the page
        /// stays dirty and no navigation happens here.
        /// </summary>
        public ICommand DoneCommand => _doneCommand ?? (_doneCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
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
        })));

        /// <summary>
        /// Saves first and then recomputes with the IsReadyToSync source. If the save fails
        /// validation, the recompute still runs and still sees the toggled flag as a change.
        /// </summary>
        public ICommand SwitchedReadyToSyncCommand => _switchedReadyToSyncCommand ?? (_switchedReadyToSyncCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            if (PageMode == PageMode.ReadOnly)
            {
                return;
            }
            await SaveMovement();
            UpdateAllProperties(MovementChangeSource.IsReadyToSync);
        })));

        #endregion

        #region Commands

        /// <summary>
        /// Recomputing on unfocus rather than on every selection change lets UpdateAllProperties'
        /// Id comparison skip work when the user picks the same supplier again.
        /// </summary>
        public ICommand UnfocusedSupplierFromCommand => _unfocusedSupplierFromCommand ?? (_unfocusedSupplierFromCommand = CommandFactory.CreateCommand(() => Operation.UserAction(() => UpdateAllProperties(MovementChangeSource.SelectedSupplierFrom))));
        private ICommand _unfocusedSupplierFromCommand;

        public ICommand UnfocusedYardToCommand => _unfocusedYardToCommand ?? (_unfocusedYardToCommand = CommandFactory.CreateCommand(() => Operation.UserAction(() => UpdateAllProperties(MovementChangeSource.SelectedYardTo))));
        private ICommand _unfocusedYardToCommand;

        /// <summary>
        /// Asks for confirmation when the date is after today or more than seven days back, and
        /// restores the previous date if the user cancels. The late check compares calendar days,
        /// but the early check compares the full timestamp. For example, with today being the 10th,
        /// the 3rd at 08:00 passes without a prompt, while the 2nd at 23:00 prompts.
        /// </summary>
        public ICommand UnfocusedDateCommand => _unfocusedDateCommand ?? (_unfocusedDateCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            bool res = true;
            if (Date.Date > DateTime.Today)
            {
                res = await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Confirmation"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_DateTooLate_Message"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_OK"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Cancel"));
            }
            else if (Date < DateTime.Today.AddDays(-7))
            {
                res = await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Confirmation"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_DateTooEarly_Message"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_OK"), TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Cancel"));
            }
            // When no prompt was shown, res stays true and the new date is kept.
            if (!res)
            {
                Date = _previousDate;
            }
            // Taken after a possible revert, so it always matches the date now shown.
            _previousDate = Date;
            // Recomputes only when the date differs from the last snapshot; a reverted date that
            // equals it changes nothing.
            UpdateAllProperties(MovementChangeSource.SelectedDate);
        })));
        private ICommand _unfocusedDateCommand;


        /// <summary>
        /// Acts only in Edit mode. After the user confirms, it deletes the current movement through
        /// the data service and then runs the normal back-navigation path.
        /// </summary>
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            if (PageMode == PageMode.Edit)
            {
                var response = await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Movement;key:MovementPage_Message_Delete_Confirmation"), TranslationService.GetText("group:Mobile_Movement;key:MovementPage_Message_Delete_AreYouSureToDeleteMovementAndAllRelatedData"), TranslationService.GetText("group:Mobile_Movement;key:MovementPage_Message_Delete_OK"), TranslationService.GetText("group:Mobile_Movement;key:MovementPage_Message_Delete_Cancel"));

                if (response)
                {
                    await _movementDataService.DeleteCurrent();
                    await OnBackButton();
                }
            }
        })));
        #endregion

        #region OnLoading/OnDisappearing

        /// <summary>
        /// LoadPage runs before the base loading so the properties are filled when the base class
        /// continues.
        /// </summary>
        public override async Task OnLoading()
        {
            _loggerManager.Start();

            await LoadPage();
            await base.OnLoading();
            _loggerManager.End();
        }

        /// <summary>
        /// Detaches the dirty-tracking handler; LoadPage attaches it again when the page is shown.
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
        /// Keeps a snapshot so the next LoadPage sees a non-null previous state and keeps the
        /// current values instead of reinitialising from persistence.
        /// </summary>
        public override async Task OnUnLoading()
        {
            _loggerManager.Start();

            previousInflowMovementPageState = GetPageState();
            await base.OnUnLoading();
            _loggerManager.End();
        }

        /// <summary>
        /// MaximumDate is set to one day after now, and MinimumDate to the data retention date.
        /// </summary>
        protected override async Task LoadPage()
        {
            _loggerManager.Start();

            DateTime dataRetentionDate = await _dataRetention.GetDataRetentionDate();
            _dataRetentionDate = dataRetentionDate;

            DateTime now = DateTime.Now;
            MaximumDate = now.AddDays(1);
            MinimumDate = await _dataRetention.GetDataRetentionDate();

            // Only the first load, when there is no earlier snapshot, initialises persistence and
            // derives the page mode. The initial state gets the resolved PageMode before it is
            // used to fill the page.
            if (previousInflowMovementPageState == null)
            {
                await _inflowPersistenceLogic.Init();
                IsReadyToSyncIsVisible = _inflowPersistenceLogic.IsLocalOnly;
                IsNewMode = _inflowPersistenceLogic.IsNew;
                IsLinkedToWorkPackageVisible = _inflowMovementPersistenceLogic.IsLinkedToWorkPackage;
                bool isLocalOnly = _inflowPersistenceLogic.IsLocalOnly;
                SetPageMode(isLocalOnly, IsNewMode);
                previousInflowMovementPageState = await _inflowPersistenceLogic.GetInitialPageState();
                previousInflowMovementPageState.PageMode = PageMode;
                IsLoadingData = false;
                LoadAllProperties(previousInflowMovementPageState);
            }
            
            // Tabs are shown for existing movements; a new movement keeps whatever tab visibility
            // it has until OnChanged updates it.
            if (PageMode == PageMode.Edit || PageMode == PageMode.ReadOnly)
            {
                MovementTabComponent.TabsAreVisible = true;
            }

            // Attached only after all values are loaded, so loading does not mark the page dirty.
            PropertyChanged += OnChanged;
            await Task.CompletedTask;
            _loggerManager.End();
        }

        /// <summary>
        /// A ready-to-sync movement is not treated as having unsaved changes. The current id is
        /// parked and cleared before the base back handling. The work-package check runs only when
        /// a work package is current and the page is editable.
        /// </summary>
        public override async Task OnBackButton()
        {
            _loggerManager.Start();
            if (IsReadyToSync)
            {
                IsDirty = false;
            }
            PutToBucketCurrentId();
            _movementDataService.SetCurrentId(null);

            
            if(_workPackageManager.CurrentId != null && PageMode != PageMode.ReadOnly)
                await _lemReadyToSyncValidator.CheckMovement(_workPackageManager.CurrentId);
                

            _loggerManager.End();
            await base.OnBackButton();
        }
        #endregion

        protected virtual bool ValidateMovementWithoutMessages()
        {
            return false;
        }

        #region save movement
        /// <summary>
        /// Stops without saving when validation fails, leaving IsDirty untouched. On success it
        /// saves a fresh snapshot and clears IsDirty, which OnChanged uses to show the tabs again.
        /// </summary>
        protected async Task SaveMovement()
        {
            _loggerManager.Start();

            if (await Validate() == false)
            {
                _loggerManager.End();
                return;
            }

            var pageState = GetPageState();
            await _inflowPersistenceLogic.Save(pageState);
            IsDirty = false;
            _loggerManager.End();
        }
        #endregion

        /// <summary>
        /// First, any listed user value change outside read-only mode sets IsDirty. Then, when
        /// IsDirty itself changes, tab visibility follows it: tabs are hidden for a movement
        /// without a current id, and otherwise shown only while there are no unsaved changes.
        /// </summary>
        protected void OnChanged(object sender, PropertyChangedEventArgs e)
        {
            // The IsDirty name check keeps the handler from reacting to its own assignment.
            if (PageMode != PageMode.ReadOnly && e.PropertyName != nameof(IsDirty) && _isDirtyInvokePropertyList.Contains(e.PropertyName))
            {
                IsDirty = true;
            }

            if (e.PropertyName == nameof(IsDirty))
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
        /// Built from the backing fields, not the properties, so lists can be null here before they
        /// are first loaded. A new instance is created on every call, so earlier snapshots keep the
        /// values they were taken with.
        /// </summary>
        protected InflowMovementPageState GetPageState(MovementChangeSource changeSource = MovementChangeSource.NotSet)
        {
            return new InflowMovementPageState(_dataRetentionDate, _movementType, _supplierFromList, _yardToList, _selectedSupplierFrom, _selectedYardTo, _date, _comment, _deliveryNumberIsEnabled, _pONumberIsEnabled, _deliveryNumber, _pONumber, _supplierFromIsVisible, _yardToIsVisible, _supplierFromIsEnabled, _yardToIsEnabled, _dateIsEnabled, _commentIsEnabled, _supplierFromIsMandatory, 
                       _yardToIsMandatory, _dateIsMandatory, _isReadyToSync, PageMode, changeSource, GetInvokeSource());
        }

        /// <summary>
        /// Wraps Validate in an extra logger start and end pair; the result is passed through
        /// unchanged.
        /// </summary>
        protected async Task<bool> ValidateMovement()
        {
            _loggerManager.Start();
            var res = await Validate();
            _loggerManager.End();
            return res;
        }

        /// <summary>
        /// Checks the supplier first, then the yard, and only when each is mandatory. It stops at
        /// the first failure, so at most one message is shown. Both a null selection and a
        /// selection with a null Id count as missing, and the logger is ended on every return path.
        /// </summary>
        public async Task<bool> Validate()
        {
            _loggerManager.Start();
            if (SupplierFromIsMandatory)
            {
                if (SelectedSupplierFrom?.Id == null)
                {
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:InflowMovementPage_Message_Validation_Information"), TranslationService.GetText("group:Mobile_Main;key:InflowMovementPage_Message_Validation_SupplierFromIsMandatory"), TranslationService.GetText("group:Mobile_Main;key:InflowMovementPage_Message_Validation_OK"));
                    _loggerManager.End();
                    return false;
                }
            }
            if (YardToIsMandatory)
            {
                if (SelectedYardTo?.Id == null)
                {
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:InflowMovementPage_Message_Validation_Information"), TranslationService.GetText("group:Mobile_Main;key:InflowMovementPage_Message_Validation_YardToIsMandatory"), TranslationService.GetText("group:Mobile_Main;key:InflowMovementPage_Message_Validation_OK"));
                    _loggerManager.End();
                    return false;
                }
            }

            _loggerManager.End();
            return true;
        }

        protected MovementInvokeSource GetInvokeSource()
        {
            return _inflowMovementPersistenceLogic.GetInvokeSource();
        }

        /// <summary>
        /// Tells whether the given source differs from the last snapshot. Dropdowns are compared by
        /// Id, so picking a different item object with the same Id counts as unchanged, while going
        /// from null to a selection counts as changed. LoadPage always counts as changed, NotSet
        /// never does, and any other value throws.
        /// </summary>
        private bool IsChangeSourceValueChanged(MovementChangeSource movementChangeSource)
        {
            switch (movementChangeSource)
            {
                case MovementChangeSource.NotSet:
                    return false;
                case MovementChangeSource.SelectedDate:
                    return previousInflowMovementPageState.Date != Date;
                case MovementChangeSource.SelectedSupplierFrom:
                    return previousInflowMovementPageState.SelectedSupplierFrom?.Id != SelectedSupplierFrom?.Id;
                case MovementChangeSource.SelectedYardTo:
                    return previousInflowMovementPageState.SelectedYardTo?.Id != SelectedYardTo?.Id;
                case MovementChangeSource.IsReadyToSync:
                    return previousInflowMovementPageState.IsReadyToSync != IsReadyToSync;
                case MovementChangeSource.LoadPage:
                    return true;
                default:
                    throw new ArgumentOutOfRangeException(nameof(movementChangeSource), movementChangeSource, null);
            }
        }

        /// <summary>
        /// The ready-to-sync switch's enabled state is decided entirely by the persistence logic.
        /// </summary>
        private bool GetIsReadyToSyncIsEnabled(InflowMovementPageState pageState)
        {
            return _inflowMovementPersistenceLogic.IsReadyToSyncControlEnabled(pageState);
        }

        /// <summary>
        /// Null until the first LoadPage. It is the baseline for change detection, and a non-null
        /// value makes LoadPage skip reinitialisation.
        /// </summary>
        protected InflowMovementPageState previousInflowMovementPageState;

    }
}
