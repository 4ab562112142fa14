/*
 * Drives the delivery movement page: it loads the page state once from the delivery persistence
 * logic, shows it, checks that the mandatory yard, scaffold and requisition are selected, and
 * saves. OnLoading runs LoadPage before the base loading, and LoadPage initializes persistence
 * only while no previous page state is held. OnUnLoading stores the current state, so a later load
 * skips that initialization. DoneCommand either navigates back in read-only mode or runs
 * SaveMovement, which validates, saves through the persistence logic and then calls the base save.
 * LoadPage subscribes OnChanged to PropertyChanged and OnDisappearing removes it.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon;

namespace ZalreTia.ViewModel.Movement.DeliveryMovementPage
{
    public class DeliveryMovementPageViewModel : DeliveryAndReturnBaseMovementPageViewModel
    {
        /// <summary>
        /// Holds the delivery persistence logic; the constructor passes its
        /// BaseDeliveryAndReturnMovementPersistenceLogic property to the base class.
        /// </summary>
        private readonly IDeliveryMovementPersistenceLogic _deliveryPersistenceLogic;
        private readonly IConstService _consts;
        /// <summary>
        /// Backing field for IsReadyToSyncIsVisible, which is set from the persistence logic's
        /// IsLocalOnly on the first load.
        /// </summary>
        private bool _isReadyToSyncIsVisible;
        
        public DeliveryMovementPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation, IYardControlViewLogic yardControlViewLogic, IRequisitionControlViewLogic requisitionControlViewLogic, IScaffoldControlViewLogic scaffoldControlViewLogic, IDeliveryMovementPersistenceLogic persistenceLogic, IDateControlViewLogic dateControlViewLogic, ICommentControlViewLogic commentControlViewLogic, IMovementDataService movementDataService, IConstService consts, IMovementTabComponent movementTabComponent, IDataInconsistencyCheckerService dataInconsistencyCheckerService, IAppSettingsHelper appSettingsHelper, IWorkPackageManager workPackageManager, ILemReadyToSyncValidator lemReadyToSyncValidator, IPermissionService permissionService, IDataRetentionHelper dataRetentionHelper)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation, yardControlViewLogic, requisitionControlViewLogic, scaffoldControlViewLogic, dateControlViewLogic, commentControlViewLogic, movementDataService, movementTabComponent, persistenceLogic.BaseDeliveryAndReturnMovementPersistenceLogic, dataInconsistencyCheckerService, appSettingsHelper, workPackageManager, lemReadyToSyncValidator, permissionService, dataRetentionHelper)
        {
            _deliveryPersistenceLogic = persistenceLogic;
            _consts = consts;
            // Sets the inherited _movementType to the delivery constant from the const service.
            _movementType = _consts.MovementType.DELIVERY;
        }
        #region Bindable

        public bool IsReadyToSyncIsVisible
        {
            get => _isReadyToSyncIsVisible;
            set => SetProperty(ref _isReadyToSyncIsVisible, value);
        }
        /// <summary>
        /// The command is created on first access and cached in _doneCommand through ??=.
        /// </summary>
        public ICommand DoneCommand => _doneCommand ??= CommandFactory.CreateCommand(() =>
        {
            Operation.UserActionAsync(async () =>
            {
                // A read-only page has nothing to save, so Done only navigates back.
                if (PageMode == PageMode.ReadOnly)
                {
                    await NavigationService.NavigateBackAsync(true);
                    return;
                }

                // Marks the page dirty and recomputes the mandatory flags from the current state
                // before SaveMovement validates it.
                IsDirty = true;
                UpdateIsMandatory(GetPageState(MovementChangeSource.NotSet));

                await SaveMovement();
            });
        });

        #endregion

        #region Overrides

        public override async Task OnLoading()
        {
            _loggerManager.Start();

            // The page is loaded before the base OnLoading runs.
            await LoadPage();
            await base.OnLoading();

            _loggerManager.End("6034092");
        }

        public override void OnDisappearing()
        {
            _loggerManager.Start();

            Operation.Exec(() =>
            {
                // Removes the handler that LoadPage adds; without this, each reload would attach
                // OnChanged one more time.
                PropertyChanged -= OnChanged;
                base.OnDisappearing();
            });

            _loggerManager.End("3260790");
        }

        public override async Task OnUnLoading()
        {
            _loggerManager.Start();

            // Storing the state here makes the next LoadPage find a non-null previous state, so it
            // skips persistence initialization and the property reload.
            previousDeliveryAndReturnMovementPageState = GetPageState(MovementChangeSource.NotSet);

            await base.OnUnLoading();

            _loggerManager.End("0444051");
        }

        protected override async Task LoadPage()
        {
            _loggerManager.Start();

            await base.LoadPage();

            // Only runs when no state is held, for example on the first load of the page.
            if (previousDeliveryAndReturnMovementPageState is null)
            {
                await _deliveryPersistenceLogic.Init();

                IsReadyToSyncIsVisible = _deliveryPersistenceLogic.IsLocalOnly;
                IsNewMode = _deliveryPersistenceLogic.IsNew;
                IsLinkedToWorkPackageVisible = _baseDeliveryAndReturnMovementPersistenceLogic.IsLinkedToWorkPackage;
                // The page mode is derived from the local-only and new flags and then copied into
                // the initial state.
                SetPageMode(_deliveryPersistenceLogic.IsLocalOnly, IsNewMode);
                previousDeliveryAndReturnMovementPageState = await _deliveryPersistenceLogic.GetInitialPageState();
                previousDeliveryAndReturnMovementPageState.PageMode = PageMode;

                IsLoadingData = false;

                LoadAllProperties(previousDeliveryAndReturnMovementPageState);
            }

            // Tabs are shown only for Edit and ReadOnly pages; any other mode leaves
            // TabsAreVisible unchanged here.
            if (PageMode == PageMode.Edit || PageMode == PageMode.ReadOnly)
            {
                MovementTabComponent.TabsAreVisible = true;
            }

            PropertyChanged += OnChanged;

            await Task.CompletedTask;

            _loggerManager.End("4308565");
        }

        protected override async Task SaveMovement()
        {
            _loggerManager.Start();

            // When validation fails, Validate has already shown its message, and neither
            // persistence nor the base save runs.
            if (!await Validate())
            {
                _loggerManager.End("3029999");
                return;
            }

            // The state is captured with MovementChangeSource.NotSet and handed to the delivery
            // persistence Save before the base save runs.
            var currentState = GetPageState(MovementChangeSource.NotSet);
            await _deliveryPersistenceLogic.Save(currentState);

            await base.SaveMovement();

            _loggerManager.End("9628638");
        }

        /// <summary>
        /// Delegates to Validate, so the same mandatory checks and popups apply.
        /// </summary>
        protected override async Task<bool> ValidateMovement()
        {
            _loggerManager.Start();

            var isValid = await Validate();

            _loggerManager.End("2707826");

            return isValid;
        }

        #endregion

        /// <summary>
        /// Checks yard, scaffold and requisition in that order, and each check applies only when
        /// its flag is set. A null selection or a null Id counts as missing. At the first missing
        /// item it shows one popup and returns false, so the user sees only that message. For
        /// example, with the yard and scaffold both mandatory and both unset, only the yard message
        /// appears.
        /// </summary>
        public async Task<bool> Validate()
        {
            _loggerManager.Start();

            if (YardIsMandatory)
            {
                if (SelectedYard?.Id == null)
                {
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:DeliveryMovementPage_Message_Validation_Information"), TranslationService.GetText("group:Mobile_Movement;key:DeliveryMovementPage_Message_Validation_FromYardIsMandatory"), TranslationService.GetText("group:Mobile_Movement;key:DeliveryMovementPage_Message_Validation_OK"));
                    _loggerManager.End("6337638");
                    return false;
                }
            }

            if (ScaffoldIsMandatory)
            {
                if (SelectedScaffold?.Id == null)
                {
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:DeliveryMovementPage_Message_Validation_Information"), TranslationService.GetText("group:Mobile_Movement;key:DeliveryMovementPage_Message_Validation_ToScaffoldIsMandatory"), TranslationService.GetText("group:Mobile_Movement;key:DeliveryMovementPage_Message_Validation_OK"));
                    _loggerManager.End("2807997");
                    return false;
                }
            }

            if (RequisitionIsMandatory)
            {
                if (SelectedRequisition?.Id == null)
                {
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Main;key:DeliveryMovementPage_Message_Validation_Information"), TranslationService.GetText("group:Mobile_Main;key:DeliveryMovementPage_Message_Validation_RequisitionIsMandatory"), TranslationService.GetText("group:Mobile_Main;key:DeliveryMovementPage_Message_Validation_OK"));
                    _loggerManager.End("0249235");
                    return false;
                }
            }

            _loggerManager.End("4155627");

            return true;
        }

        /// <summary>
        /// The invoke source comes from the base persistence logic.
        /// </summary>
        protected override MovementInvokeSource GetInvokeSource() => _baseDeliveryAndReturnMovementPersistenceLogic.GetInvokeSource();
    }
}
