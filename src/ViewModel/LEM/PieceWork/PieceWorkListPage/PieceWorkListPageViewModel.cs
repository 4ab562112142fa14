/*
 * Backs the piece-work accessory list page of the current work package. Loading reads the work
 * package and its LEM to set the page mode, and switches to read-only when a signature exists for
 * the piece-work package. It then rebuilds AccessoryList from stored accessory rows. Quantity
 * edits go into an unsaved list that UpdateView reapplies after each rebuild and that is written
 * back when the page unloads. After a load or delete, the list is rebuilt before tab accessibility
 * and the material-booking flags are refreshed, because those refreshes read the rebuilt
 * AccessoryList.
 */
using GalaSoft.MvvmLight;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.PieceWork;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace ZalreTia.ViewModel.LEM.PieceWork.PieceWorkListPage
{
    public class PieceWorkListPageViewModel : PageViewModel
    {
        /// <summary>
        /// Replaced as a whole by FillDataSource on every rebuild, so outside handlers on an old
        /// instance go stale after each UpdateView.
        /// </summary>
        private ObservableCollection<AccessoryViewModel> _accessoryList;
        #region Services/Interfaces
        private readonly IPieceworkDataService _pieceworkDataService;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly ILemManager _lemManager;
        private readonly IDataInconsistencyCheckerService _dataInconsistencyCheckerService;
        private readonly IMovementDataService _movementDataService;
        private readonly IArticlesOfMovementDataService _articlesOfMovementDataService;
        private readonly IPieceworkSignatureStorageService _pieceworkSignatureStorageService;
        private readonly IConstService _consts;
        private readonly ILemReadyToSyncValidator _lemReadyToSyncValidator;
        private readonly ILemReadyToSyncValidationData _lemReadyToSyncValidationData;
        #endregion
        #region Constructors

        public PieceWorkListPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            ITranslationService translationService,
            IOperationHelper operation,

            IPieceWorkTabComponent tabComponent,
            IPieceworkDataService pieceworkDataService,
            IWorkPackageManager workPackageManager,
            ILemManager lemManager,
            IDataInconsistencyCheckerService dataInconsistencyCheckerService,
            IMovementDataService movementDataService,
            IArticlesOfMovementDataService articlesOfMovementDataService,
            IPieceworkSignatureStorageService pieceworkSignatureStorageService,
            IConstService consts,
            ILemReadyToSyncValidator lemReadyToSyncValidator,
            ILemReadyToSyncValidationData lemReadyToSyncValidationData
            ) : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            TabComponent = tabComponent;
            _pieceworkDataService = pieceworkDataService;
            _workPackageManager = workPackageManager;
            _lemManager = lemManager;
            _dataInconsistencyCheckerService = dataInconsistencyCheckerService;
            _movementDataService = movementDataService;
            _articlesOfMovementDataService = articlesOfMovementDataService;
            _pieceworkSignatureStorageService = pieceworkSignatureStorageService;
            _consts = consts;
            _lemReadyToSyncValidator = lemReadyToSyncValidator;
            _lemReadyToSyncValidationData = lemReadyToSyncValidationData;
        }

        #endregion
        #region Properties
        public ObservableCollection<AccessoryViewModel> AccessoryList
        {
            // Created lazily so bindings and RefreshTabsAccessibility can enumerate it before the
            // first load.
            get => _accessoryList ?? (_accessoryList = new ObservableCollection<AccessoryViewModel>());
            set => SetProperty(ref _accessoryList, value);
        }
        /// <summary>
        /// Accessories whose Quantity was edited but not yet persisted, matched by Id (the
        /// work-package detail id). The list is flushed and cleared by UpdateChangedQuantities.
        /// </summary>
        private List<AccessoryViewModel> _unsavedAccessoryList;
        public IPieceWorkTabComponent TabComponent { get; }
        private bool _FABMenuIsExpanded;
        public bool FABMenuIsExpanded
        {
            get => _FABMenuIsExpanded;
            set => SetProperty(ref _FABMenuIsExpanded, value);
        }

        private List<AccessoryViewModel> UnsavedAccessoryList => _unsavedAccessoryList ?? (_unsavedAccessoryList = new List<AccessoryViewModel>());

        private bool _isDeleteAllVisible;
        public bool IsDeleteAllVisible
        {
            get => _isDeleteAllVisible;
            set => SetProperty(ref _isDeleteAllVisible, value);
        }

        private bool _isUseMaterialBookingVisible;

        public bool IsUseMaterialBookingVisible
        {
            get => _isUseMaterialBookingVisible;
            set => SetProperty(ref _isUseMaterialBookingVisible, value);
        }

        private bool _materialBookingIsApplied;

        public bool MaterialBookingIsApplied
        {
            get => _materialBookingIsApplied;
            set
            {
                // MaterialBookingIsNotApplied is computed from this value, so it needs its own
                // change notification to stay in sync.
                SetProperty(ref _materialBookingIsApplied, value);
                OnPropertyChanged(nameof(MaterialBookingIsNotApplied));
            }
        }

        public bool MaterialBookingIsNotApplied => !MaterialBookingIsApplied;

        #endregion

        #region Commands
        private ICommand _pieceWorkManageCommand;
        /// <summary>
        /// Only toggles the floating action menu; the other menu commands collapse it before they
        /// navigate.
        /// </summary>
        public ICommand PieceWorkManageCommand => _pieceWorkManageCommand ??= CommandFactory.CreateCommand(
                   () => Operation.UserAction(()
                        => FABMenuIsExpanded = !FABMenuIsExpanded)
        );

        private ICommand _useCountSheetCommand;
        public ICommand UseCountSheetCommand => _useCountSheetCommand ??= CommandFactory.CreateCommand(
            () => Operation.UserActionAsync(async () =>
            {
                FABMenuIsExpanded = false;
                await NavigationService.PushViewAsync<ViewModel.LEM.PieceWork.CountSheetPage.CountSheetPageViewModel>(true);
            })
        );

        private ICommand _useMaterialBookingCommand;

        public ICommand UseMaterialBookingCommand => _useMaterialBookingCommand ??= CommandFactory.CreateCommand(
            () => Operation.UserActionAsync(async () =>
            {
                FABMenuIsExpanded = false;
                await NavigationService.PushViewAsync<ViewModel.LEM.PieceWork.PieceWorkFromMovementPage.PieceWorkFromMovementPageViewModel>(true);
            })
        );

        private ICommand _deleteAllCommand;
        public ICommand DeleteAllCommand => _deleteAllCommand ??= CommandFactory.CreateCommand(
            () => Operation.UserActionAsync(async () =>
            {
                // Nothing is deleted unless the user confirms.
                var confirmResult = await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText("group:Mobile_Main;key:PieceWorkListPage_Message_RemoveAll_Confirmation"),
                    TranslationService.GetText("group:Mobile_Main;key:PieceWorkListPage_Message_RemoveAll_AreYouSureToRemoveAllAccessories"),
                    TranslationService.GetText("group:Mobile_Main;key:PieceWorkListPage_Message_RemoveAll_OK"),
                    TranslationService.GetText("group:Mobile_Main;key:PieceWorkListPage_Message_RemoveAll_Cancel")
                    );
                if (confirmResult)
                {
                    // Removes the whole piece-work package of the current work package. Pending
                    // edits are dropped next, so unloading does not write quantities back to
                    // details that no longer exist.
                    await _pieceworkDataService.DeletePieceworkWorkPackageByWorkPackageId(_workPackageManager.CurrentId);
                    UnsavedAccessoryList.Clear();
                    // Order matters: the view is rebuilt first, so the tab refresh and booking
                    // flags see the empty list.
                    await UpdateView();
                    TabComponent.RefreshTabsAccessibility(AccessoryList.ToList());
                    await SetUseMaterialBookingButtonVisibility(_workPackageManager.CurrentId);
                }
            })
        );

        private ICommand _addAccessoryCommand;
        public ICommand AddAccessoryCommand => _addAccessoryCommand ??= CommandFactory.CreateCommand(
            () => Operation.UserActionAsync(async () =>
            {
                FABMenuIsExpanded = false;
                await NavigationService.PushViewAsync<ViewModel.LEM.PieceWork.AccessoryPage.AccessoryPageViewModel>(true);
            })
        );

        private ICommand _accessoryDeleteCommand;
        /// <summary>
        /// The parameter's Id is the detail id. It is used both for the delete and for matching the
        /// unsaved entry.
        /// </summary>
        public ICommand AccessoryDeleteCommand => _accessoryDeleteCommand ??= CommandFactory.CreateCommand<PairViewModel>(accessory => Operation.UserActionAsync(async () =>
        {
            var confirmResult = await PopupHelper.ShowConfirmAsync(
                TranslationService.GetText("group:Mobile_Main;key:PieceWorkListPage_Message_Remove_Confirmation"),
                TranslationService.GetText("group:Mobile_Main;key:PieceWorkListPage_Message_Remove_AreYouSureToRemoveAccessory"),
                TranslationService.GetText("group:Mobile_Main;key:PieceWorkListPage_Message_Remove_OK"),
                TranslationService.GetText("group:Mobile_Main;key:PieceWorkListPage_Message_Remove_Cancel")
                );
            if (confirmResult)
            {
                await _pieceworkDataService.DeletePieceworkWorkPackageDetail(accessory.Id);
                // A deleted detail must leave the unsaved list, or UpdateChangedQuantities would
                // look it up again on unload.
                var unsavedAccessory = UnsavedAccessoryList.FirstOrDefault(x => x.Id == accessory.Id);
                if (unsavedAccessory != null)
                {
                    UnsavedAccessoryList.Remove(unsavedAccessory);
                }
                await UpdateView();
                TabComponent.RefreshTabsAccessibility(AccessoryList.ToList());
                await SetUseMaterialBookingButtonVisibility(_workPackageManager.CurrentId);
            }

        }));
        #endregion

        #region LifeCycle
        public override async Task OnLoading()
        {
            _loggerManager.Start();
            // The page is filled before the base loading logic runs.
            await LoadPage();
            await base.OnLoading();
            _loggerManager.End();
        }

        protected override async Task LoadPage()
        {
            _loggerManager.Start();
            var workPackageModel = await _workPackageManager.GetCurrent();
            var lemModel = await _lemManager.Get(workPackageModel.LemId);
            // Page mode follows the LEM's local-only flag. A stored signature can then override it
            // to read-only.
            SetPageMode(lemModel.IsLocalOnly);
            var pieceworkWorkPackageModel = await _pieceworkDataService.GetPieceworkWorkPackage(workPackageModel.Id);
            // The piece-work package may not exist. In that case a null id is passed to the
            // signature lookup.
            if (_pieceworkSignatureStorageService.GetSignatureInfo(pieceworkWorkPackageModel?.Id) != null)
            {
                SetReadOnlyPageMode();
            }
            // UpdateView must run before RefreshTabsAccessibility, which reads the freshly built
            // AccessoryList.
            await UpdateView();
            await SetUseMaterialBookingButtonVisibility(workPackageModel.Id);
            TabComponent.RefreshTabsAccessibility(AccessoryList.ToList());
            _loggerManager.End();
        }
        public override async Task OnUnLoading()
        {
            _loggerManager.Start();
            // Pending quantity edits are persisted before the page goes away; edits made on the
            // page are written only at this point.
            await UpdateChangedQuantities();
            await base.OnUnLoading();
            _loggerManager.End();
        }

        public override async Task OnBackButton()
        {
            // The piece-work signature check runs only when a LEM result exists for the current
            // work package.
            if (_lemReadyToSyncValidationData.LemResultExist(_workPackageManager.CurrentId))
            {
                await _lemReadyToSyncValidator.CheckPieceworkSignature(_workPackageManager.CurrentId);
            }
            await base.OnBackButton();
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// For each edited accessory, reloads its stored detail, copies the edited Quantity onto it
        /// and sends all details in one batch update. With no edits, an empty batch is still sent.
        /// The list is cleared afterwards, so a later unload does not write the same edits again.
        /// </summary>
        private async Task UpdateChangedQuantities()
        {
            _loggerManager.Start();
            var items = new List<PieceworkWorkPackageDetailsModel>();
            foreach (var accessory in UnsavedAccessoryList)
            {
                var item = await _pieceworkDataService.GetPieceworkWorkPackageDetails(accessory.Id);
                item.Quantity = accessory.Quantity;
                items.Add(item);
            }

            await _pieceworkDataService.UpdateAllQuantities(items);
            UnsavedAccessoryList.Clear();
            _loggerManager.End();
        }

        /// <summary>
        /// Rebuilds AccessoryList from storage, then reapplies unsaved quantities so edits survive
        /// a reload after a delete.
        /// </summary>
        private async Task UpdateView()
        {
            _loggerManager.Start();
            var workPackageModel = await _workPackageManager.GetCurrent();
            var lemModel = await _lemManager.Get(workPackageModel.LemId);
            var items = await _pieceworkDataService.GetPieceworkAccessoryDtoList(_workPackageManager.CurrentId);
            await FillDataSource(items);
            UpdateQuantityWithUnsavedChanged();
            // Delete-all shows only for a local-only LEM with at least one accessory on a page
            // that is not read-only. For example, a local-only LEM with three accessories on an
            // editable page shows it. An empty list or a read-only page hides it.
            IsDeleteAllVisible = lemModel.IsLocalOnly && AccessoryList != null && AccessoryList.Any() && !IsReadOnly;
            _loggerManager.End();
        }

        /// <summary>
        /// Reconnects the edit tracking to the new item instances produced by FillDataSource.
        /// </summary>
        private void UpdateQuantityWithUnsavedChanged()
        {
            foreach (var item in AccessoryList)
            {
                // The handler is detached first, for two reasons: restoring the quantity below
                // should not re-add the item, and attaching again must not double-subscribe an
                // item.
                item.PropertyChanged -= OnAccessoryPropertyChanged;
                var unsaved = UnsavedAccessoryList.FirstOrDefault(x => x.Id == item.Id);
                if (unsaved != null)
                {
                    // This assignment still raises the QuantityChanged handler attached in
                    // FillDataSource, which refreshes tab accessibility.
                    item.Quantity = unsaved.Quantity;
                    // The stale instance from the previous rebuild is swapped for the displayed
                    // one. Later edits therefore land on the object that UpdateChangedQuantities
                    // reads.
                    UnsavedAccessoryList[UnsavedAccessoryList.IndexOf(unsaved)] = item;
                }

                item.PropertyChanged += OnAccessoryPropertyChanged;
            }
        }

        /// <summary>
        /// Maps each DTO to an AccessoryViewModel. It awaits a harmed check per accessory, one
        /// after another, and resolves the unit label through the constants service. The finished
        /// list is assigned as a new collection in one step, so bindings get a single property
        /// change rather than one per added item.
        /// </summary>
        private async Task FillDataSource(List<PieceworkAccessoryListItemDto> items)
        {
            _loggerManager.Start();
            AccessoryList.Clear();
            var tempAccessoryList = new List<AccessoryViewModel>();
            foreach (var item in items)
            {
                HarmedResult hrAccessory = await _dataInconsistencyCheckerService.IsPieceworkAccessoryHarmed(item.PieceworkAccessoryId);
                var unitOfMeasurement = _consts.UnitOfMeasurement.Get(item.MeasureUnitId);
                var accessoryViewModel = new AccessoryViewModel
                {
                    Id = item.PieceworkWorkPackageDetailsId,
                    PieceworkAccessoryId = item.PieceworkAccessoryId,
                    Label = item.Label,
                    ArticleNumber = item.ArticleNumber,
                    Quantity = item.Quantity,
                    MeasureUnit = unitOfMeasurement.Label,
                    IsHarmed = hrAccessory.IsHarmed
                };
                // Tab accessibility is refreshed on any property change of an accessory, not only
                // Quantity.
                accessoryViewModel.PropertyChanged += QuantityChanged;
                tempAccessoryList.Add(accessoryViewModel);
            }
            AccessoryList = new ObservableCollection<AccessoryViewModel>(tempAccessoryList);
            _loggerManager.End();
        }

        /// <summary>
        /// Reevaluates tab accessibility against the whole current list whenever any accessory
        /// changes.
        /// </summary>
        private void QuantityChanged(object sender, PropertyChangedEventArgs e)
        {
            TabComponent.RefreshTabsAccessibility(AccessoryList.ToList());
        }

        private void OnAccessoryPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Quantity edits are tracked. Each accessory is added at most once, matched by
            // Id, so repeated edits keep a single entry that holds the latest value.
            if (e.PropertyName == nameof(AccessoryViewModel.Quantity))
            {
                var viewModel = sender as AccessoryViewModel;
                if (viewModel != null && UnsavedAccessoryList.All(x => x.Id != viewModel.Id))
                {
                    UnsavedAccessoryList.Add(viewModel);
                }
            }
        }

        /// <summary>
        /// Use-material-booking is visible when the work package's movement has at least one
        /// article with a quantity above zero. If there is no movement, a null id is passed to the
        /// articles lookup.
        /// </summary>
        private async Task SetUseMaterialBookingButtonVisibility(string workPackageId)
        {
            _loggerManager.Start();
            var movement = await _movementDataService.GetByWorkpackageId(workPackageId);
            var articlesList = await _articlesOfMovementDataService.GetAll(movement?.Id);
            IsUseMaterialBookingVisible = articlesList.Any(x => x.Quantity > 0);

            var workPackage = await _pieceworkDataService.GetPieceworkWorkPackage(workPackageId);
            // The applied flag is stored as an integer, and only 1 counts as applied. A missing
            // piece-work package gives false.
            MaterialBookingIsApplied = workPackage?.MaterialBookingIsApplied == 1;
            _loggerManager.End();
        }

        #endregion
    }
}
