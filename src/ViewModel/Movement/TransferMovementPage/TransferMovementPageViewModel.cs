/*
 * Runs the page for creating, editing or viewing a transfer movement: yard from, yard to, date,
 * comment and a ready-to-sync switch. LoadPage sets the date range, initialises the persistence
 * logic once, builds the first page state and feeds it to LoadAllProperties. After that, each
 * unfocus or switch command calls UpdateAllProperties. It takes a TransferMovementPageState
 * snapshot of the fields, lets the per-control logic objects recompute lists, selections and
 * visible, enabled and mandatory flags, then stores a new snapshot in
 * previousTransferMovementPageState. That shared snapshot is used to skip refreshes when nothing
 * changed and to skip re-initialisation on a later load. OnChanged marks the page dirty and drives
 * tab visibility; it is detached during refreshes so recomputed values do not count as user edits.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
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
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer;
using Unity;
using Microsoft.Maui.ApplicationModel;
using System.Windows.Input;
using System.ComponentModel;

namespace ZalreTia.ViewModel.Movement.TransferMovementPage
{
    /// <summary>
    /// Bindable state for the transfer page; all business decisions are delegated to the injected
    /// control and persistence logic objects.
    /// </summary>
    public class TransferMovementPageViewModel : BaseMovementPageViewModel
    {
        protected readonly ITransferYardFromControlViewLogic _yardFromControlViewLogic;
        protected readonly ITransferYardToControlViewLogic _yardToControlViewLogic;
        protected readonly ITransferDateControlViewLogic _transferDateControlViewLogic;
        protected readonly ITransferCommentControlViewLogic _transferCommentControlViewLogic;
        protected readonly ITransferMovementPersistenceLogic _transferMovementPersistenceLogic;
        protected readonly IDataInconsistencyCheckerService _dataInconsistencyCheckerService;
        protected readonly IAppSettingsHelper _appSettingsHelper;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly ILemReadyToSyncValidator _lemReadyToSyncValidator;
        private readonly IPermissionService _permissionService;
        private readonly IDataRetentionHelper _dataRetention;
        
        /// <summary>
        /// Set once in the constructor to the transfer movement type constant and carried into
        /// every page state snapshot.
        /// </summary>
        protected string _movementType;
        
        protected List<DropDownViewModel> _yardFromList;
        protected List<DropDownViewModel> _yardToList;
        protected DropDownViewModel _selectedYardFrom;
        protected DropDownViewModel _selectedYardTo;
        protected DateTime _date;
        /// <summary>
        /// Retention date read in LoadPage and passed as the first value of every snapshot built by
        /// GetPageState.
        /// </summary>
        private DateTime _dataRetentionDate;
        
        private DateTime _maximumDate;
        private DateTime _minimumDate;
        /// <summary>
        /// Last accepted date; UnfocusedDateCommand restores it when the user cancels the
        /// out-of-range date prompt.
        /// </summary>
        private DateTime _previousDate;
        
        protected string _comment;
        protected bool _isReadyToSync;
        protected bool _isLocalOnly;

        protected bool _yardFromIsVisible;
        protected bool _yardToIsVisible;
        protected bool _isLinkedToWorkPackageVisible;
        protected bool _yardFromIsEnabled;
        protected bool _yardToIsEnabled;
        protected bool _dateIsEnabled;
        protected bool _commentIsEnabled;
        protected bool _isReadyToSyncIsEnabled;
        protected bool _yardFromIsMandatory;
        protected bool _yardToIsMandatory;
        protected bool _dateIsMandatory;

        protected ICommand _clearYardFromCommand;
        protected ICommand _clearYardToCommand;
        protected ICommand _doneCommand;
        protected ICommand _deleteCommand;
        private ICommand _switchedReadyToSyncCommand;
        private ICommand _unfocusedYardFromCommand;
        private ICommand _unfocusedYardToCommand;
        private ICommand _unfocusedDateCommand;
        
        private readonly ITransferMovementPersistenceLogic _transferPersistenceLogic;
        private readonly IConstService _consts;

        /// <summary>
        /// Names of the only properties whose changes mark the page dirty in OnChanged; visibility,
        /// enabled and mandatory flags are not listed, so refreshes that change them leave IsDirty
        /// alone.
        /// </summary>
        private readonly List<string> _isDirtyInvokePropertyList = new List<string>
        {
            "SelectedYardFrom", "SelectedYardTo", "Date", "Comment"
        };

        private bool _isReadyToSyncIsVisible;
        protected bool _isLoadingData;
        /// <summary>
        /// Last page state snapshot; it stays null until the first LoadPage, and a non-null value
        /// on a later LoadPage skips initialisation and keeps the current values.
        /// </summary>
        protected TransferMovementPageState previousTransferMovementPageState;

        /// <summary>
        /// The persistence logic argument is stored in both _transferPersistenceLogic and
        /// _transferMovementPersistenceLogic, and both fields are read below.
        /// </summary>
        public TransferMovementPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation,
            
            ITransferYardFromControlViewLogic transferYardFromControlViewLogic,
            ITransferYardToControlViewLogic transferYardToControlViewLogic,
            ITransferMovementPersistenceLogic transferMovementPersistenceLogic,
            ITransferDateControlViewLogic transferDateControlViewLogic,
            ITransferCommentControlViewLogic transferCommentControlViewLogic,
            
            IMovementDataService movementDataService,
            
            IConstService consts,
            IMovementTabComponent movementTabComponent,
            IDataInconsistencyCheckerService dataInconsistencyCheckerService,
            IAppSettingsHelper appSettingsHelper,
            IWorkPackageManager workPackageManager,
            ILemReadyToSyncValidator lemReadyToSyncValidator,
            IPermissionService permissionService,
            IDataRetentionHelper dataRetention) :
            base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation, movementDataService)
        {
            _transferPersistenceLogic = transferMovementPersistenceLogic;
            _yardFromControlViewLogic = transferYardFromControlViewLogic;
            _yardToControlViewLogic = transferYardToControlViewLogic;
            _transferDateControlViewLogic = transferDateControlViewLogic;
            _transferCommentControlViewLogic = transferCommentControlViewLogic;
            
            _dataInconsistencyCheckerService = dataInconsistencyCheckerService;
            _appSettingsHelper = appSettingsHelper;
            _workPackageManager = workPackageManager;
            _lemReadyToSyncValidator = lemReadyToSyncValidator;
            _permissionService = permissionService;
            
            _transferMovementPersistenceLogic = transferMovementPersistenceLogic;
            _consts = consts;
            _movementType = _consts.MovementType.TRANSFER;
            MovementTabComponent = movementTabComponent;
            _dataRetention = dataRetention;
        }

        /// <summary>
        /// Forces the LoadPage change source, then fills properties in a fixed order: range first,
        /// so the Date setter clamps against it; lists next, so selections can be matched in them;
        /// flags last. OnChanged is attached only afterwards in LoadPage, so this fill does not set
        /// IsDirty.
        /// </summary>
        protected void LoadAllProperties(TransferMovementPageState pageState)
        {
            pageState.ChangeSource = MovementChangeSource.LoadPage;
            SetDateRange(pageState);
            UpdateCollections(pageState);
            UpdateSelectedValues(pageState);
            UpdateIsVisible(pageState);
            UpdateIsEnabled(pageState);
            UpdateIsMandatory(pageState);
        }

        /// <summary>
        /// Refreshes the page after one control changes. It exits early when the value behind
        /// changeSource equals the stored snapshot, so reselecting the same yard Id does nothing.
        /// Visibility, enabled and mandatory flags use a second snapshot taken after the new lists
        /// and selections are applied, so they see the updated values.
        /// </summary>
        protected void UpdateAllProperties(MovementChangeSource changeSource = MovementChangeSource.NotSet)
        {
            if (!IsChangeSourceValueChanged(changeSource))
            {
                return;
            }

            // Detached so values written during the refresh do not mark the page dirty; reattached
            // at the end.
            PropertyChanged -= OnChanged;
            
            var pageState = GetPageState(changeSource);
            // Stored before recomputing so the control logic and later comparisons see the state
            // the user just produced.
            previousTransferMovementPageState = pageState;
            
            SetDateRange(pageState);
            UpdateCollections(pageState);
            UpdateSelectedValues(pageState);
            
            pageState = GetPageState(changeSource);
            UpdateIsVisible(pageState);
            UpdateIsEnabled(pageState);
            UpdateIsMandatory(pageState);
            
            // Final snapshot uses NotSet and becomes the baseline for the next
            // IsChangeSourceValueChanged check.
            previousTransferMovementPageState = GetPageState();

            PropertyChanged += OnChanged;

        }

        /// <summary>
        /// The date logic writes MinimumDate and MaximumDate into the passed state object; they are
        /// then copied to the bindable properties, each of which also raises a Date change.
        /// </summary>
        private void SetDateRange(TransferMovementPageState pageState)
        {
            _transferDateControlViewLogic.SetDateRange(pageState);

            MinimumDate = pageState.MinimumDate;
            MaximumDate = pageState.MaximumDate;
        }
        
        protected void UpdateCollections(TransferMovementPageState pageState)
        {
            YardFromList = _yardFromControlViewLogic.GetControlSourceData(pageState);
            YardToList = _yardToControlViewLogic.GetControlSourceData(pageState);
        }

        /// <summary>
        /// Selected yards come from the control logic and are passed to GetItem together with the
        /// freshly built lists. The date read here becomes the new revert point for the date
        /// prompt.
        /// </summary>
        protected void UpdateSelectedValues(TransferMovementPageState pageState)
        {
            SelectedYardFrom = GetItem(_yardFromControlViewLogic.GetControlSelectedItem(pageState), YardFromList);
            SelectedYardTo = GetItem(_yardToControlViewLogic.GetControlSelectedItem(pageState), YardToList);
            
            Date = _transferDateControlViewLogic.GetControlValue(pageState);
            _previousDate = Date;
            IsReadyToSync = pageState.IsReadyToSync;
            
            Comment = pageState.Comment;
        }

        protected void UpdateIsVisible(TransferMovementPageState pageState)
        {
            YardFromIsVisible = _yardFromControlViewLogic.GetControlIsVisible(pageState);
            YardToIsVisible = _yardToControlViewLogic.GetControlIsVisible(pageState);
        }

        /// <summary>
        /// The ready-to-sync switch's enabled flag comes from the persistence logic, not a control
        /// logic object.
        /// </summary>
        protected void UpdateIsEnabled(TransferMovementPageState pageState)
        {
            YardFromIsEnabled = _yardFromControlViewLogic.GetControlIsEnabled(pageState);
            YardToIsEnabled = _yardToControlViewLogic.GetControlIsEnabled(pageState);
            DateIsEnabled = _transferDateControlViewLogic.GetControlIsEnabled(pageState);
            CommentIsEnabled = _transferCommentControlViewLogic.GetControlIsEnabled(pageState);
            
            IsReadyToSyncIsEnabled = GetIsReadyToSyncIsEnabled(pageState);
        }

        protected void UpdateIsMandatory(TransferMovementPageState pageState)
        {
            YardFromIsMandatory = _yardFromControlViewLogic.GetControlIsMandatory(pageState);
            YardToIsMandatory = _yardToControlViewLogic.GetControlIsMandatory(pageState);
        }

        public List<DropDownViewModel> YardFromList
        {
            // Created empty on first read so bindings never receive null; GetPageState reads the
            // field directly, so it can still pass null if this getter was never used.
            get => _yardFromList ?? (_yardFromList = new List<DropDownViewModel>());
            protected set => SetProperty(ref _yardFromList, value);
        }

        public List<DropDownViewModel> YardToList
        {
            get => _yardToList ?? (_yardToList = new List<DropDownViewModel>());
            protected set => SetProperty(ref _yardToList, value);
        }

        public DropDownViewModel SelectedYardFrom
        {
            get => _selectedYardFrom;
            set => SetProperty(ref _selectedYardFrom, value);
        }

        public DropDownViewModel SelectedYardTo
        {
            get => _selectedYardTo;
            set => SetProperty(ref _selectedYardTo, value);
        }

        /// <summary>
        /// DateTime.MinValue is replaced by the current time without clamping. Any other value is
        /// clamped into the range: if MaximumDate is tomorrow and the value is three days ahead,
        /// tomorrow is stored. While the range is still default (both MinValue), any later value is
        /// clamped down to MinValue, which is why LoadPage sets the range first.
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
                    var res = value < MinimumDate ? MinimumDate : value > MaximumDate ? MaximumDate : value;
                    SetProperty(ref _date, res);
                }
            }
        }

        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        /// <summary>
        /// Also raises change notifications for the two button flags, because both are computed
        /// from this value.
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
        /// Raises a Date change so bound controls re-read Date; the stored _date itself is not
        /// re-clamped here.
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
        public bool SaveButtonIsVisible 
            => !IsReadOnly && !IsReadyToSync;

        /// <summary>
        /// Shown only for an existing movement that is not yet marked ready to sync.
        /// </summary>
        public bool DeleteButtonIsVisible
            => IsEdit && !IsReadyToSync;

        public bool YardFromIsVisible 
        { 
            get => _yardFromIsVisible;
            set => SetProperty(ref _yardFromIsVisible, value);
        }

        public bool YardToIsVisible
        {
            get => _yardToIsVisible;
            set => SetProperty(ref _yardToIsVisible, value);
        }

        public bool YardFromIsEnabled
        {
            get => _yardFromIsEnabled;
            set => SetProperty(ref _yardFromIsEnabled, value);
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

        public bool IsLoadingData
        {
            get => _isLoadingData;
            set => SetProperty(ref _isLoadingData, value);
        }

        public IMovementTabComponent MovementTabComponent { get; }

        /// <summary>
        /// Read-only mode only navigates back. Otherwise the page is marked dirty, which hides the
        /// tabs through OnChanged. Mandatory flags are then recomputed from the current state so
        /// Validate checks up-to-date rules before saving.
        /// </summary>
        public ICommand DoneCommand =>
            _doneCommand ?? (_doneCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
            {
                if (PageMode == PageMode.ReadOnly)
                {
                    await NavigationService.NavigateBackAsync();
                    return;
                }

                IsDirty = true;
                
                UpdateIsMandatory(GetPageState());

                await SaveMovement();
            })));

        /// <summary>
        /// Saves first and then refreshes with the IsReadyToSync source. The refresh runs even when
        /// validation stopped the save, but it only applies changes if the flag differs from the
        /// last snapshot.
        /// </summary>
        public ICommand SwitchedReadyToSyncCommand =>
            _switchedReadyToSyncCommand ?? (_switchedReadyToSyncCommand = CommandFactory.CreateCommand(
                () => Operation.UserActionAsync(async () =>
                {
                    if (PageMode == PageMode.ReadOnly)
                    {
                        return;
                    }

                    await SaveMovement();
                    
                    UpdateAllProperties(MovementChangeSource.IsReadyToSync);
                }))
            );
    
        /// <summary>
        /// Yard refreshes run on unfocus; UpdateAllProperties compares the yard Id with the
        /// snapshot to decide whether anything changed.
        /// </summary>
        public ICommand UnfocusedYardFromCommand =>
            _unfocusedYardFromCommand ?? (_unfocusedYardFromCommand = CommandFactory.CreateCommand(
                () => Operation.UserAction(() =>
                {
                    UpdateAllProperties(MovementChangeSource.SelectedYardFrom);
                }))
            );

        public ICommand UnfocusedYardToCommand =>
            _unfocusedYardToCommand ?? (_unfocusedYardToCommand = CommandFactory.CreateCommand(
                () => Operation.UserAction(() =>
                {
                    UpdateAllProperties(MovementChangeSource.SelectedYardTo);
                }))
            );
        
        /// <summary>
        /// A date after today, or earlier than seven days before today, needs confirmation. The
        /// first check compares calendar days, while the second compares the full value with
        /// today's midnight minus seven days. So seven days ago at any time of day passes without a
        /// prompt, and eight days ago prompts.
        /// </summary>
        public ICommand UnfocusedDateCommand =>
            _unfocusedDateCommand ?? (_unfocusedDateCommand = CommandFactory.CreateCommand(
                () => Operation.UserActionAsync(async () =>
                {
                    bool result = true;
                    if (Date.Date > DateTime.Today)
                    {
                        result = await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Confirmation"),
                            TranslationService.GetText("group:Mobile_Main;key:Validation_Message_DateTooLate_Message"),
                            TranslationService.GetText("group:Mobile_Main;key:Validation_Message_OK"),
                            TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Cancel"));
                    }
                    else if (Date < DateTime.Today.AddDays(-7))
                    {
                        result = await PopupHelper.ShowConfirmAsync(
                            TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Confirmation"),
                            TranslationService.GetText("group:Mobile_Main;key:Validation_Message_DateTooEarly_Message"),
                            TranslationService.GetText("group:Mobile_Main;key:Validation_Message_OK"),
                            TranslationService.GetText("group:Mobile_Main;key:Validation_Message_Cancel"));
                    }

                    if (!result)
                    {
                        // Goes through the Date setter, so the restored value is clamped into the
                        // current range.
                        Date = _previousDate;
                    }
                    
                    // Whatever value remains, confirmed or restored, becomes the revert point for
                    // the next prompt.
                    _previousDate = Date;
                    
                    UpdateAllProperties(MovementChangeSource.SelectedDate);
                }))
            );
        
        /// <summary>
        /// Acts only in Edit mode. After confirmation it deletes the current movement and then runs
        /// OnBackButton, which clears the current Id.
        /// </summary>
        public ICommand DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = CommandFactory.CreateCommand(
                () => Operation.UserActionAsync(async () =>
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
                }))
            );

        #region BaseMovementPageViewModel Overrides

        public override async Task OnLoading()
        {
            _loggerManager.Start();
            
            // The page is loaded before the base loading step runs.
            await LoadPage();
            await base.OnLoading();
            
            _loggerManager.End();
        }

        public override void OnDisappearing()
        {
            _loggerManager.Start();
            
            Operation.Exec(() =>
            {
                // Pairs with the handler attached at the end of LoadPage, so a page that reappears
                // does not end up with the handler attached twice.
                PropertyChanged -= OnChanged;
                base.OnDisappearing();
            });
            
            _loggerManager.End();
        }

        public override async Task OnUnLoading()
        {
            _loggerManager.Start();
            
            // Keeping a non-null snapshot makes the next LoadPage on this instance skip
            // initialisation and keep the current values.
            previousTransferMovementPageState = GetPageState();

            await base.OnUnLoading();
            
            _loggerManager.End();
        }

        /// <summary>
        /// Sets the range before anything assigns Date: the maximum is now plus one day and the
        /// minimum is the retention date. Persistence init, page mode and the first state run only
        /// when no snapshot exists. OnChanged is attached last, so loading itself never marks the
        /// page dirty.
        /// </summary>
        protected override async Task LoadPage()
        {
            _loggerManager.Start();
            
            var dataRetentionDate = await _dataRetention.GetDataRetentionDate();
            _dataRetentionDate = dataRetentionDate;
            
            MaximumDate = DateTime.Now.AddDays(1);
            
            var dataRetention = await _dataRetention.GetDataRetentionDate();
            MinimumDate = dataRetention;
            
            if (previousTransferMovementPageState == null)
            {
                await _transferPersistenceLogic.Init();

                IsReadyToSyncIsVisible = _transferPersistenceLogic.IsLocalOnly;
                IsNewMode = _transferPersistenceLogic.IsNew;
                IsLinkedToWorkPackageVisible = _transferMovementPersistenceLogic.IsLinkedToWorkPackage;
                var isLocalOnly = _transferPersistenceLogic.IsLocalOnly;
                // Page mode is derived from whether the movement is local-only and whether it is
                // new; the resulting PageMode is then copied into the initial state.
                SetPageMode(isLocalOnly, IsNewMode);

                previousTransferMovementPageState = await _transferPersistenceLogic.GetInitialPageState();
                previousTransferMovementPageState.PageMode = PageMode;

                IsLoadingData = false;
                    
                LoadAllProperties(previousTransferMovementPageState);
            }
            
            // Tabs are shown for existing movements; new movements keep whatever visibility
            // OnChanged sets once an Id exists.
            if (PageMode == PageMode.Edit || PageMode == PageMode.ReadOnly)
            {
                MovementTabComponent.TabsAreVisible = true;
            }

            PropertyChanged += OnChanged;

            await Task.CompletedTask;
            
            _loggerManager.End();
        }
    
        public override async Task OnBackButton()
        {
            _loggerManager.Start();

            // A movement already marked ready to sync is treated as clean when leaving.
            if (IsReadyToSync)
            {
                IsDirty = false;
            }

            PutToBucketCurrentId();

            // Clears the current movement before the work-package check and the base navigation.
            _movementDataService.SetCurrentId(null);

            // The work-package check runs only when a work package is current and the page was
            // editable.
            if (_workPackageManager.CurrentId != null && PageMode != PageMode.ReadOnly)
            {
                await _lemReadyToSyncValidator.CheckMovement(_workPackageManager.CurrentId);
            }
            
            _loggerManager.End();
            
            await base.OnBackButton();
        }
    
        /// <summary>
        /// Returns false in this class; derived classes can override it.
        /// </summary>
        protected virtual bool ValidateMovementWithoutMessages()
        {
            return false;
        }

        #endregion
    
        /// <summary>
        /// A failed validation returns early and leaves IsDirty unchanged; success saves a fresh
        /// snapshot and clears IsDirty, which shows the tabs again when a current Id exists.
        /// </summary>
        protected async Task SaveMovement()
        {
            _loggerManager.Start();
            
            if (!await Validate())
            {
                _loggerManager.End();
                return;
            }

            var pageState = GetPageState();
            await _transferPersistenceLogic.Save(pageState);

            IsDirty = false;
            
            _loggerManager.End();
        }
        
        /// <summary>
        /// Marks the page dirty only for the four listed properties and never in read-only mode.
        /// When IsDirty itself changes, tabs stay hidden while there is no current movement Id;
        /// otherwise they are visible only when the page is clean.
        /// </summary>
        protected void OnChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PageMode != PageMode.ReadOnly && 
                e.PropertyName != nameof(IsDirty) &&
                _isDirtyInvokePropertyList.Contains(e.PropertyName))
            {
                IsDirty = true;
            }
            
            if (e.PropertyName == nameof(IsDirty))
            {
                if (_movementDataService.CurrentId == null)
                {
                    MovementTabComponent.TabsAreVisible = false;
                
                    return;
                }
                
                MovementTabComponent.TabsAreVisible = !IsDirty;
            }
        }

        /// <summary>
        /// Builds the snapshot from backing fields rather than property getters. The change source
        /// defaults to NotSet, and the invoke source comes from the persistence logic.
        /// </summary>
        protected TransferMovementPageState GetPageState(MovementChangeSource changeSource = MovementChangeSource.NotSet)
        {
            return new TransferMovementPageState(
                _dataRetentionDate,
                _movementType,
                _yardFromList,
                _yardToList,
                _selectedYardFrom,
                _selectedYardTo,
                _date,
                _comment,
                _yardFromIsVisible,
                _yardToIsVisible,
                _yardFromIsEnabled,
                _yardToIsEnabled,
                _dateIsEnabled,
                _commentIsEnabled,
                _yardFromIsMandatory,
                _yardToIsMandatory,
                _dateIsMandatory,
                _isReadyToSync,
                PageMode,
                changeSource,
                GetInvokeSource());
        }

        /// <summary>
        /// Same result as Validate, wrapped in its own logger start and end.
        /// </summary>
        protected async Task<bool> ValidateMovement()
        {
            _loggerManager.Start();
            
            var result = await Validate();
            
            _loggerManager.End();
            
            return result;
        }

        /// <summary>
        /// Checks the mandatory yards in order and stops at the first missing one, so at most one
        /// message is shown. A null selection and a selection with a null Id both count as missing.
        /// </summary>
        public async Task<bool> Validate()
        {
            _loggerManager.Start();
            
            if (YardFromIsMandatory)
            {
                if (SelectedYardFrom?.Id == null)
                {
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:TransferMovementPage_Message_Validation_Information"),
                        TranslationService.GetText("group:Mobile_Movement;key:TransferMovementPage_Message_Validation_YardFromIsMandatory"),
                        TranslationService.GetText("group:Mobile_Movement;key:TransferMovementPage_Message_Validation_OK"));
                    
                    _loggerManager.End();
                    return false;
                }
            }

            if (YardToIsMandatory)
            {
                if (SelectedYardTo?.Id == null)
                {
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:TransferMovementPage_Message_Validation_Information"),
                        TranslationService.GetText("group:Mobile_Movement;key:TransferMovementPage_Message_Validation_YardToIsMandatory"),
                        TranslationService.GetText("group:Mobile_Movement;key:TransferMovementPage_Message_Validation_OK"));
                    
                    _loggerManager.End();
                    return false;
                }
            }
            
            _loggerManager.End();
            return true;
        }
        
        protected MovementInvokeSource GetInvokeSource()
        {
            return _transferMovementPersistenceLogic.GetInvokeSource();
        }
        
        /// <summary>
        /// Compares the current value with previousTransferMovementPageState, which must be
        /// non-null for the compare cases; LoadPage sets it on first load. NotSet never triggers a
        /// refresh, LoadPage always does, and any other value throws. Yards are compared by Id, so
        /// a different instance with the same Id counts as unchanged.
        /// </summary>
        private bool IsChangeSourceValueChanged(MovementChangeSource movementChangeSource)
        {
            switch (movementChangeSource)
            {
                case MovementChangeSource.NotSet:
                    return false;
                
                case MovementChangeSource.SelectedDate:
                    return previousTransferMovementPageState.Date != Date;

                case MovementChangeSource.SelectedYardFrom:
                    return previousTransferMovementPageState.SelectedYardFrom?.Id != SelectedYardFrom?.Id;
                
                case MovementChangeSource.SelectedYardTo:
                    return previousTransferMovementPageState.SelectedYardTo?.Id != SelectedYardTo?.Id;
                
                case MovementChangeSource.IsReadyToSync:
                    return previousTransferMovementPageState.IsReadyToSync != IsReadyToSync;

                case MovementChangeSource.LoadPage:
                    return true;
                
                default:
                    throw new ArgumentOutOfRangeException(nameof(movementChangeSource), movementChangeSource, null);
            }
        }

        /// <summary>
        /// Delegated to the persistence logic, which decides from the snapshot whether the
        /// ready-to-sync switch can be toggled.
        /// </summary>
        private bool GetIsReadyToSyncIsEnabled(TransferMovementPageState pageState)
        {
            return _transferMovementPersistenceLogic.IsReadyToSyncControlEnabled(pageState);
        }
    }
}
