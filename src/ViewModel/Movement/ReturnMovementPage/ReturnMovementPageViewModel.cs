/*
 * Drives the return variant of the shared delivery and return movement page: the base view model
 * gets the base persistence logic exposed by the return persistence logic, while this class keeps
 * the return-specific logic for initialising and saving. On loading, LoadPage runs before the base
 * OnLoading, and it initialises persistence and the properties only when no earlier page state is
 * held. OnUnLoading stores the current state so that a later load restores it instead of
 * reinitialising. LoadPage subscribes OnChanged and OnDisappearing removes it. DoneCommand either
 * leaves a read-only page or refreshes the mandatory flags and saves, with Validate blocking the
 * save when a mandatory selection is missing.
 */
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon;

namespace ZalreTia.ViewModel.Movement.ReturnMovementPage
{
    /// <summary>
    /// Return-movement page model that fixes the movement type to return and adds return-specific
    /// validation and saving on top of the shared base.
    /// </summary>
    public class ReturnMovementPageViewModel : DeliveryAndReturnBaseMovementPageViewModel
    {
        /// <summary>
        /// Return-specific persistence; the base constructor receives only its
        /// BaseDeliveryAndReturnMovementPersistenceLogic, and this field is used for Init,
        /// IsLocalOnly, IsNew, the initial state and Save.
        /// </summary>
        private readonly Interfaces.Movement.Logic.DeliveryAndReturn.IReturnMovementPersistenceLogic _returnPersistenceLogic;
        private readonly IConstService _consts;

        /// <summary>
        /// Backing field for IsReadyToSyncIsVisible, set from IsLocalOnly on the first load only.
        /// </summary>
        private bool _isReadyToSyncIsVisible;

        public ReturnMovementPageViewModel(
            Interfaces.INavigationService navigationService, Interfaces.ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation,
            Interfaces.Movement.Logic.DeliveryAndReturn.IYardControlViewLogic yardControlViewLogic,
            Interfaces.Movement.Logic.DeliveryAndReturn.IRequisitionControlViewLogic requisitionControlViewLogic,
            Interfaces.Movement.Logic.DeliveryAndReturn.IScaffoldControlViewLogic scaffoldControlViewLogic,
            Interfaces.Movement.Logic.DeliveryAndReturn.IReturnMovementPersistenceLogic persistenceLogic,
            Interfaces.Movement.Logic.DeliveryAndReturn.IDateControlViewLogic dateControlViewLogic,
            Interfaces.Movement.Logic.DeliveryAndReturn.ICommentControlViewLogic commentControlViewLogic,
            IMovementDataService movementDataService,
            IConstService consts,
            Interfaces.Movement.IMovementTabComponent movementTabComponent,
            IDataInconsistencyCheckerService dataInconsistencyCheckerService,
            IAppSettingsHelper appSettingsHelper,
            IWorkPackageManager workPackageManager,
            ILemReadyToSyncValidator lemReadyToSyncValidator,
            IPermissionService permissionService,
            IDataRetentionHelper dataRetentionHelper)
            : base(navigationService,
                  commandFactory,
                  popupHelper,
                  messagingHelper,
                  loggerManager,
                  translationService,
                  operation,
                  yardControlViewLogic,
                  requisitionControlViewLogic,
                  scaffoldControlViewLogic,
                  dateControlViewLogic,
                  commentControlViewLogic,
                  movementDataService,
                  movementTabComponent,
                  persistenceLogic.BaseDeliveryAndReturnMovementPersistenceLogic,
                  dataInconsistencyCheckerService,
                  appSettingsHelper,
                  workPackageManager,
                  lemReadyToSyncValidator,
                  permissionService,
                  dataRetentionHelper)
        {
            _returnPersistenceLogic = persistenceLogic;
            _consts = consts;
            // Set after the base constructor has run, so the base cannot see the return type while
            // it is being constructed.
            _movementType = _consts.MovementType.RETURN;
        }

        public System.Windows.Input.ICommand DoneCommand
        {
            get
            {
                // The ??= creates the command once and reuses it afterwards; the task from
                // UserActionAsync is discarded, so the command returns before the action finishes.
                return _doneCommand ??= CommandFactory.CreateCommand(() =>
                {
                    _ = Operation.UserActionAsync(async () =>
                    {
                        // A read-only page has nothing to save, so Done just goes back one page.
                        if (PageMode == Enums.PageMode.ReadOnly)
                        {
                            await NavigationService.NavigateBackAsync(true, noOfPages: 1);
                        }
                        else
                        {
                            // The page is flagged dirty and the mandatory flags are recomputed
                            // from the current state before saving, so that Validate inside
                            // SaveMovement checks up-to-date ScaffoldIsMandatory,
                            // RequisitionIsMandatory and YardIsMandatory.
                            IsDirty = true;

                            UpdateIsMandatory(GetPageState());
                            await SaveMovement();
                        }
                    },
                    nameof(DoneCommand));
                });
            }
        }

        public bool IsReadyToSyncIsVisible
        {
            get => _isReadyToSyncIsVisible;
            set => SetProperty(ref _isReadyToSyncIsVisible, value);
        }

        public override async System.Threading.Tasks.Task OnLoading()
        {
            _loggerManager.Start();

            // The page is loaded before the base OnLoading runs.
            await LoadPage();

            await base.OnLoading();

            _loggerManager.End("1747207");
        }

        public override void OnDisappearing()
        {
            _loggerManager.Start();

            Operation.Exec(() =>
            {
                // Removes the handler that each LoadPage adds; without this, every reappearance
                // would attach OnChanged once more.
                PropertyChanged -= OnChanged;
                base.OnDisappearing();
            });

            _loggerManager.End("6468162");
        }

        public override async System.Threading.Tasks.Task OnUnLoading()
        {
            _loggerManager.Start();

            // Keeping the state makes the next LoadPage skip Init and restore from this state
            // instead.
            previousDeliveryAndReturnMovementPageState = GetPageState();

            await base.OnUnLoading();

            _loggerManager.End("6247877");
        }

        protected override async System.Threading.Tasks.Task LoadPage()
        {
            _loggerManager.Start();

            await base.LoadPage();

            // Only the first load, or a load with no stored state, asks persistence to initialise
            // and builds the initial state; later loads keep the current properties.
            if (previousDeliveryAndReturnMovementPageState == null)
            {
                await _returnPersistenceLogic.Init();
                IsReadyToSyncIsVisible = _returnPersistenceLogic.IsLocalOnly;

                IsNewMode = _returnPersistenceLogic.IsNew;
                IsLinkedToWorkPackageVisible = _baseDeliveryAndReturnMovementPersistenceLogic.IsLinkedToWorkPackage;

                // The mode follows from whether the movement is local-only and whether it is new,
                // and it must be set before the initial state copies PageMode.
                SetPageMode(_returnPersistenceLogic.IsLocalOnly, IsNewMode);
                previousDeliveryAndReturnMovementPageState = await _returnPersistenceLogic.GetInitialPageState();
                // The initial state is stamped with the mode chosen just above, so later
                // GetPageState comparisons carry the right mode.
                previousDeliveryAndReturnMovementPageState.PageMode = PageMode;
                IsLoadingData = false;
                LoadAllProperties(previousDeliveryAndReturnMovementPageState);
            }

            // Tabs are made visible for Edit and ReadOnly; in any other mode the current tab
            // visibility is left unchanged.
            if (PageMode == Enums.PageMode.Edit || PageMode == Enums.PageMode.ReadOnly)
            {
                MovementTabComponent.TabsAreVisible = true;
            }

            // Subscribed on every load, including restores, and paired with the removal in
            // OnDisappearing.
            PropertyChanged += OnChanged;

            await System.Threading.Tasks.Task.CompletedTask;

            _loggerManager.End("5057426");
        }

        protected override async System.Threading.Tasks.Task SaveMovement()
        {
            _loggerManager.Start();

            // When validation fails, Validate has already shown its popup, so the method returns
            // without saving and without calling the base save.
            if (!await Validate())
            {
                _loggerManager.End("6660382");
                return;
            }

            var movement = GetPageState();
            // The return-specific save runs first, then the base SaveMovement runs.
            await _returnPersistenceLogic.Save(movement);

            await base.SaveMovement();

            _loggerManager.End("0876859");
        }

        /// <summary>
        /// The base validation hook uses the same checks and popups as Validate.
        /// </summary>
        protected override async System.Threading.Tasks.Task<bool> ValidateMovement()
        {
            _loggerManager.Start();

            var isValid = await Validate();

            _loggerManager.End("4018681");

            return isValid;
        }

        /// <summary>
        /// Checks the scaffold, then the requisition, then the yard, and stops at the first one
        /// that is mandatory but missing, so at most one popup is shown per call.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> Validate()
        {
            _loggerManager.Start();

            // A null selection and a selection whose Id is null both count as missing.
            if (ScaffoldIsMandatory && SelectedScaffold?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:ReturnMovementPage_Message_Validation_Information"),
                                                         TranslationService.GetText("group:Mobile_Movement;key:ReturnMovementPage_Message_Validation_FromScaffoldIsMandatory"),
                                                         TranslationService.GetText("group:Mobile_Movement;key:ReturnMovementPage_Message_Validation_OK"));
                _loggerManager.End("5669811");
                return false;
            }

            if (RequisitionIsMandatory && SelectedRequisition?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:ReturnMovementPage_Message_Validation_Information"),
                                                         TranslationService.GetText("group:Mobile_Main;key:ReturnMovementPage_Message_Validation_RequisitionIsMandatory"),
                                                         TranslationService.GetText("group:Mobile_Main;key:ReturnMovementPage_Message_Validation_OK"));
                _loggerManager.End("0038172");
                return false;
            }

            if (YardIsMandatory && SelectedYard?.Id == null)
            {
                await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:ReturnMovementPage_Message_Validation_Information"),
                                                         TranslationService.GetText("group:Mobile_Movement;key:ReturnMovementPage_Message_Validation_ToYardIsMandatory"),
                                                         TranslationService.GetText("group:Mobile_Movement;key:ReturnMovementPage_Message_Validation_OK"));
                _loggerManager.End("6610203");
                return false;
            }
            _loggerManager.End("2214584");
            return true;
        }

        /// <summary>
        /// The invoke source is taken from the shared base persistence logic rather than from the
        /// return-specific one.
        /// </summary>
        protected override Enums.MovementInvokeSource GetInvokeSource()
        {
            return _baseDeliveryAndReturnMovementPersistenceLogic.GetInvokeSource();
        }
    }
}
