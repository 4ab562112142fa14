/*
 * Backs a page that lists the articles of the current movement, lets the user edit their
 * quantities, delete one or all of them, and open the pages used to add articles. On load,
 * LoadPage initialises the shared persistence logic, reads the movement type and calls UpdateView.
 * UpdateView reloads rows from the data service, reapplies quantities edited but not yet stored,
 * and refreshes the header labels and total weight. Quantity edits are caught by a PropertyChanged
 * handler on each row, which caps them for return movements and queues the row in an in-memory
 * unsaved list. That list is written back in one batch by UpdateChangedQuantities, both on the
 * save command and when the page unloads, and it is cleared or trimmed when articles are deleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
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
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement;

namespace ZalreTia.ViewModel.Movement.ArticleListPage
{
    /// <summary>
    /// Holds no quantity edits in storage until UpdateChangedQuantities runs, so the unsaved list
    /// is the only record of pending changes between a quantity edit and a save or unload.
    /// </summary>
    public class ArticleListPageViewModel : PageViewModel
    {
        private readonly IArticlesOfMovementDataService _articlesOfMovementDataService;
        private readonly IMovementDataService _movementDataService;
        private readonly IStandingMaterialDataService _standingMaterialDataService;
        private readonly IConstService _consts;
        private readonly IJobsiteManager _jobsiteManager;
        private readonly IDataInconsistencyCheckerService _dataInconsistencyCheckerService;
        private readonly IScaffoldDataService _scaffoldDataService;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly ILemReadyToSyncValidator _lemReadyToSyncValidator;
        private readonly CommonMovementPersistenceLogic _commonMovementPersistenceLogic;
        /// <summary>
        /// Backing field for ArticleList, rebuilt with fresh row view models on every UpdateView
        /// call.
        /// </summary>
        private ObservableCollection<ArticleOfMovementViewModel> _articleOfMovementList;
        /// <summary>
        /// Pending quantity edits, holding the row view models themselves with at most one entry
        /// per Id. Because FillDataSource creates new row objects on each reload, entries here may
        /// be instances from an earlier load, so every lookup in this class matches by Id rather
        /// than by reference.
        /// </summary>
        private List<ArticleOfMovementViewModel> _unsavedArticleOfMovementList;
        private string _title;
        private string _totalWeight;
        private string _leftLabel;
        private string _rightLabel;
        /// <summary>
        /// Set once in LoadPage from the movement model, and must be set before UpdateView runs,
        /// because FillDataSource, AddArticleCommand and the quantity handler all compare it with
        /// the movement type constants.
        /// </summary>
        private string _movementType;
        private bool _isDelivery;
        private bool _isReturn;
        private bool _isTransfer;
        private bool _isInflow;
        private bool _isOutflow;
        private bool _isLinkedWithWorkPackage;
        private bool _addArticleFABMenuIsExpanded;
        private bool _isReadyToSync;
        private bool _isDeleteAllVisible;
        private ICommand _articleDeleteCommand;
        private ICommand _useCountSheetCommand;
        private ICommand _useTakeOffCommand;
        private ICommand _addArticleCommand;
        private ICommand _articleManageCommand;
        private ICommand _saveChangesCommand;
        private ICommand _deleteAllCommand;
        private ICommand _useStandingMaterialCommand;
        private bool _isEditable;

        public ArticleListPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation, IMovementTabComponent movementTabComponent,
            IArticlesOfMovementDataService articlesOfMovementDataService,
            IMovementDataService movementDataService,
            IStandingMaterialDataService standingMaterialDataService, IConstService consts, IJobsiteManager jobsiteManager, IDataInconsistencyCheckerService dataInconsistencyCheckerService,
            IScaffoldDataService scaffoldDataService,
            IWorkPackageManager workPackageManager, 
            ILemReadyToSyncValidator lemReadyToSyncValidator,
            CommonMovementPersistenceLogic commonMovementPersistenceLogic) :
            base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _articlesOfMovementDataService = articlesOfMovementDataService;
            _movementDataService = movementDataService;
            _standingMaterialDataService = standingMaterialDataService;
            _consts = consts;
            _jobsiteManager = jobsiteManager;
            _dataInconsistencyCheckerService = dataInconsistencyCheckerService;
            _scaffoldDataService = scaffoldDataService;
            _workPackageManager = workPackageManager;
            _lemReadyToSyncValidator = lemReadyToSyncValidator;
            _commonMovementPersistenceLogic = commonMovementPersistenceLogic;
            MovementTabComponent = movementTabComponent;
        }

        /// <summary>
        /// Computed from the list rather than stored, so SetProperty never raises its change
        /// notification; FillDataSource raises it explicitly after rebuilding the rows.
        /// </summary>
        public bool IsNotFilled
        {
            get { return ArticleList.Count == 0; }
        }

        public IMovementTabComponent MovementTabComponent { get; }

        public ObservableCollection<ArticleOfMovementViewModel> ArticleList
        {
            get
            {
                // Created on first read so that callers and bindings never see null, even before
                // the first load; the setter can still replace the whole collection.
                return _articleOfMovementList ?? (_articleOfMovementList = new ObservableCollection<ArticleOfMovementViewModel>());
            }
            set => SetProperty(ref _articleOfMovementList, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string LeftLabel
        {
            get => _leftLabel;
            set => SetProperty(ref _leftLabel, value);
        }

        public string RightLabel
        {
            get => _rightLabel;
            set => SetProperty(ref _rightLabel, value);
        }

        public string TotalWeight
        {
            get => _totalWeight;
            set => SetProperty(ref _totalWeight, value);
        }

        public bool IsDelivery
        {
            get => _isDelivery;
            set => SetProperty(ref _isDelivery, value);
        }

        public bool IsReturn
        {
            get => _isReturn;
            set => SetProperty(ref _isReturn, value);
        }

        public bool IsTransfer
        {
            get => _isTransfer;
            set => SetProperty(ref _isTransfer, value);
        }

        public bool IsInflow
        {
            get => _isInflow;
            set => SetProperty(ref _isInflow, value);
        }

        public bool IsOutflow
        {
            get => _isOutflow;
            set => SetProperty(ref _isOutflow, value);
        }

        public bool IsLinkedWithWorkPackage
        {
            get => _isLinkedWithWorkPackage;
            set => SetProperty(ref _isLinkedWithWorkPackage, value);
        }

        public bool AddArticleFABMenuIsExpanded
        {
            get => _addArticleFABMenuIsExpanded;
            set => SetProperty(ref _addArticleFABMenuIsExpanded, value);
        }

        public bool IsReadyToSync
        {
            get => _isReadyToSync;
            set => SetProperty(ref _isReadyToSync, value);
        }
        
        public bool IsDeleteAllVisible
        {
            get => _isDeleteAllVisible;
            set => SetProperty(ref _isDeleteAllVisible, value);
        }

        /// <summary>
        /// Created on first read, so code in this class can call Clear, Add or FirstOrDefault on it
        /// without a null check.
        /// </summary>
        private List<ArticleOfMovementViewModel> UnsavedArticleOfMovementList
        {
            get { return _unsavedArticleOfMovementList ?? (_unsavedArticleOfMovementList = new List<ArticleOfMovementViewModel>()); }
        }

        public bool IsEditable
        {
            get => _isEditable;
            set => SetProperty(ref _isEditable, value);
        }

        /// <summary>
        /// After the user confirms, deletes every stored article of the current movement and then
        /// reloads the view from storage, which leaves the list empty and hides the delete-all
        /// button.
        /// </summary>
        public ICommand DeleteAllCommand => _deleteAllCommand ?? (_deleteAllCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            if (await PopupHelper.ShowConfirmAsync
            (TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_RemoveAll_Confirmation"),
                TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_RemoveAll_AreYouSureToRemoveAllArticles"),
                TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_RemoveAll_OK"),
                TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_RemoveAll_Cancel")))
            {
                await _articlesOfMovementDataService.DeleteAll(_movementDataService.CurrentId);
                // Pending edits are dropped so that no queued entry still refers to a deleted row
                // when quantities are next written back.
                UnsavedArticleOfMovementList.Clear();
                await UpdateView();
            }
        })));

        /// <summary>
        /// Deletes one row after confirmation and updates the page in place instead of reloading:
        /// the row is removed from storage, from the pending edits and from the visible list, and
        /// the total weight is then recomputed.
        /// </summary>
        public ICommand ArticleDeleteCommand => _articleDeleteCommand ?? (_articleDeleteCommand = CommandFactory.CreateCommand<ArticleOfMovementViewModel>(articleOfMovement => Operation.UserActionAsync(async () =>
        {
            if (await PopupHelper.ShowConfirmAsync
            (TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_Remove_Confirmation"),
                TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_Remove_AreYouSureToRemoveArticle"),
                TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_Remove_OK"),
                TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_Remove_Cancel")))
            {
                await _articlesOfMovementDataService.Delete(articleOfMovement.Id);
                // Matched by Id because the pending entry may be a row instance created by an
                // earlier reload rather than the object passed to the command.
                var unsavedArticleOfMovementViewModel =
                    UnsavedArticleOfMovementList.FirstOrDefault(x => x.Id == articleOfMovement.Id);
                if (unsavedArticleOfMovementViewModel != null)
                {
                    UnsavedArticleOfMovementList.Remove(unsavedArticleOfMovementViewModel);
                }
                ArticleList.Remove(articleOfMovement);
                CalculateTotalWeight();
            }
        })));

        public ICommand UseCountSheetCommand => _useCountSheetCommand ?? (_useCountSheetCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            // The add menu is collapsed before navigating, so it is closed when the user comes
            // back to this page.
            AddArticleFABMenuIsExpanded = false;
            await NavigationService.PushViewAsync(typeof(Movement.CountSheetPage.CountSheetPageViewModel).ToString(), true);
        })));

        public ICommand UseTakeOffCommand => _useTakeOffCommand ?? (_useTakeOffCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            AddArticleFABMenuIsExpanded = false;
            await NavigationService.PushViewAsync(typeof(Movement.TakeOffPage.TakeOffPageViewModel).ToString(), true);
        })));

        /// <summary>
        /// Switching to standing material replaces any existing articles. If rows exist and the
        /// user declines, the command ends without navigating. If the user accepts, every stored
        /// article and pending edit is removed before the standing material page is opened.
        /// </summary>
        public ICommand UseStandingMaterialCommand => _useStandingMaterialCommand ?? (_useStandingMaterialCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            //When ArticleList is not empty, the user will be asked whether he want to remove all saved articles or not
            if (ArticleList.Any())
            {
                if (!await PopupHelper.ShowConfirmAsync
                    (TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_UseStandingMaterial_Confirmation"),
                        TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_UseStandingMaterial_AreYouSure"),
                        TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_UseStandingMaterial_Yes"),
                        TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_UseStandingMaterial_No")))
                {
                    _loggerManager.End("8876751");
                    return;
                }
                await _articlesOfMovementDataService.DeleteAll(_movementDataService.CurrentId);
                UnsavedArticleOfMovementList.Clear();
                await UpdateView();
            }
            AddArticleFABMenuIsExpanded = false;
            await NavigationService.PushViewAsync(typeof(Movement.StandingMaterial.StandingMaterialPageViewModel).ToString(), true);
        })));

        /// <summary>
        /// For return movements, the article page opens only if the movement still has standing
        /// material that is not yet used. A null result and an empty result each show their own
        /// message and stop the command. Every other movement type goes straight to the article
        /// page.
        /// </summary>
        public ICommand AddArticleCommand => _addArticleCommand ?? (_addArticleCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            if (_movementType == _consts.MovementType.RETURN)
            {
                var listOfNonUsedStandingMaterial =
                    await _standingMaterialDataService.GetListOfNonUsedStandingMaterial(_movementDataService.CurrentId);
                if (listOfNonUsedStandingMaterial == null)
                {
                    await PopupHelper.ShowMessageAsync
                    (TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_NothingToAssign_Information"),
                        TranslationService.GetText("group:Mobile_Main;key:ArticleListPage_Message_NothingToAssign_NoStandingMaterial"),
                        "OK");
                    _loggerManager.End("9880502");
                    return;
                }
                if (!listOfNonUsedStandingMaterial.Any())
                {
                    await PopupHelper.ShowMessageAsync
                    (TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_NothingToAssign_Information"),
                        TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Message_NothingToAssign_AllArticlesAreAssigned"),
                        "OK");
                    _loggerManager.End("0307105");
                    return;
                }
            }

            AddArticleFABMenuIsExpanded = false;
            await NavigationService.PushViewAsync(typeof(Movement.ArticleOfMovementPage.ArticleOfMovementPageViewModel).ToString(), true);
        })));

        /// <summary>
        /// Only flips the expanded state of the add menu, so it runs through the synchronous
        /// UserAction rather than UserActionAsync.
        /// </summary>
        public ICommand ArticleManageCommand => _articleManageCommand ?? (_articleManageCommand = CommandFactory.CreateCommand(() => Operation.UserAction(() =>
        {
            AddArticleFABMenuIsExpanded = !AddArticleFABMenuIsExpanded;
        })));

        public ICommand SaveChangesCommand => _saveChangesCommand ?? (_saveChangesCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
        {
            await UpdateChangedQuantities();
        })));
        
        /// <summary>
        /// The page data is loaded before the base loading logic runs.
        /// </summary>
        public override async Task OnLoading()
        {
            _loggerManager.Start();

            await LoadPage();

            await base.OnLoading();

            _loggerManager.End("4362190");
        }

        /// <summary>
        /// The order matters here. Init must finish before MovementModel is read, and _movementType
        /// must be assigned before UpdateView, whose FillDataSource throws for rows without a
        /// jobsite-utilized article unless the type is inflow.
        /// </summary>
        protected override async Task LoadPage()
        {
            _loggerManager.Start();

            await _commonMovementPersistenceLogic.Init();
            var movement = _commonMovementPersistenceLogic.MovementModel;
            _movementType = movement.MovementTypeId;
            await UpdateView();
            // A movement is editable only while it exists locally and has not been marked ready to
            // sync; for example, IsLocalOnly true with IsReadyToSync false gives true, but once
            // IsReadyToSync is true the page turns read-only.
            IsEditable = (movement.IsLocalOnly && !movement.IsReadyToSync);
            SetPageMode(movement.IsLocalOnly, _commonMovementPersistenceLogic.IsNew);

            _loggerManager.End("4595902");
        }

        /// <summary>
        /// Pending quantity edits are written back before the base unloading logic runs, so edits
        /// are stored even when the user leaves without using the save command.
        /// </summary>
        public override async Task OnUnLoading()
        {
            _loggerManager.Start();

            await UpdateChangedQuantities();

            await base.OnUnLoading();

            _loggerManager.End("2302112");
        }

        /// <summary>
        /// For each pending row, loads the stored article model by Id, copies the edited quantity
        /// onto it, and sends all models to the data service in one call. For example, rows edited
        /// from 3 to 5 and from 10 to 0 produce two fetched models with quantities 5 and 0 and a
        /// single UpdateAllQuantities call. The queue is then cleared; with no pending rows the
        /// batch call still runs with an empty list.
        /// </summary>
        private async Task UpdateChangedQuantities()
        {
            _loggerManager.Start();

            var articlesOfMovementModels = new List<ArticlesOfMovementModel>();
            foreach (var articleOfMovementViewModel in UnsavedArticleOfMovementList)
            {
                var articlesOfMovementModel = await _articlesOfMovementDataService.Get(articleOfMovementViewModel.Id);
                articlesOfMovementModel.Quantity = articleOfMovementViewModel.Quantity;
                articlesOfMovementModels.Add(articlesOfMovementModel);
            }
            await _articlesOfMovementDataService.UpdateAllQuantities(articlesOfMovementModels);
            UnsavedArticleOfMovementList.Clear();

            _loggerManager.End("8961092");
        }

        /// <summary>
        /// Rows are rebuilt first, then pending edits are reapplied, and only then is the header
        /// refreshed, so the total weight computed in UpdateHeader already includes the unsaved
        /// quantities.
        /// </summary>
        private async Task UpdateView()
        {
            _loggerManager.Start();

            var listItemDtoList = await _articlesOfMovementDataService.GetListItemDtoList(_movementDataService.CurrentId);
            await FillDataSource(listItemDtoList);
            UpdateQuantityWithUnsavedChanged();
            await UpdateHeader();

            _loggerManager.End("1153378");
        }

        /// <summary>
        /// Copies each pending quantity onto the matching freshly loaded row and attaches the
        /// quantity handler to every row.
        /// </summary>
        private void UpdateQuantityWithUnsavedChanged()
        {
            foreach (var articleViewModel in ArticleList)
            {
                // The handler is detached while the stored edit is reapplied, so setting the
                // quantity does not re-run the cap check or queue the row again. Removing it
                // before adding it back also keeps a row from getting the handler twice.
                articleViewModel.PropertyChanged -= OnArticlePropertyChanged;
                var unsavedArticleOfMovementViewModel = UnsavedArticleOfMovementList.FirstOrDefault(x => x.Id == articleViewModel.Id);
                if (unsavedArticleOfMovementViewModel != null)
                {
                    articleViewModel.Quantity = unsavedArticleOfMovementViewModel.Quantity;
                }
                articleViewModel.PropertyChanged += OnArticlePropertyChanged;
            }
        }

        /// <summary>
        /// Rebuilds ArticleList from the list DTOs. A row linked to a jobsite-utilized article uses
        /// that id as ArticleId and is checked for data harm by that id. A row without one uses the
        /// plain article id and is accepted only for inflow movements.
        /// </summary>
        private async Task FillDataSource(List<ArticleOfMovementListItemDto> listItemDtoList)
        {
            _loggerManager.Start();

            ArticleList.Clear();
            foreach (var listItemDto in listItemDtoList)
            {
                HarmedResult harmedResult;
                ArticleOfMovementViewModel articleViewModel;
                if (!string.IsNullOrEmpty(listItemDto.JobsiteUtilizedArticleId))
                {
                    harmedResult = await _dataInconsistencyCheckerService.IsJobsiteUtilizedArticleHarmed(listItemDto.JobsiteUtilizedArticleId);
                    articleViewModel = new ArticleOfMovementViewModel()
                    {
                        ArticleId = listItemDto.JobsiteUtilizedArticleId,
                    };
                }
                else
                {
                    if (_movementType != _consts.MovementType.INFLOW)
                    {
                        // Throwing stops the rebuild partway, leaving in ArticleList the rows that
                        // were added before the failing one.
                        throw new Exception($"MovementType: {_movementType} - JobsiteUtilizedArticleId can not be null");
                    }
                    harmedResult = await _dataInconsistencyCheckerService.IsArticleHarmed(listItemDto.ArticleId);
                    articleViewModel = new ArticleOfMovementViewModel()
                    {
                        ArticleId = listItemDto.ArticleId,
                    };
                }
                articleViewModel.Id = listItemDto.ArticleOfMovementId;
                articleViewModel.Label = listItemDto.ArticleDescription;
                articleViewModel.Number = listItemDto.ArticleNumber;
                articleViewModel.WeightOfOneArticle = listItemDto.ArticleWeight;
                // Quantity is set here before any handler is attached, so loading a row never
                // queues it as an unsaved edit.
                articleViewModel.Quantity = listItemDto.Quantity;
                articleViewModel.IsHarmed = harmedResult.IsHarmed;

                ArticleList.Add(articleViewModel);
            }

            // Notifies bindings that the empty-state flag may have changed, since the list has
            // just been cleared and refilled.
            OnPropertyChanged(nameof(IsNotFilled));

            _loggerManager.End("7089671");
        }

        /// <summary>
        /// Reacts only to Quantity changes on a row view model and ignores every other property.
        /// </summary>
        private void OnArticlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Operation.ExecAsync(async () =>
            {
                if (e.PropertyName == nameof(ArticleOfMovementViewModel.Quantity) &&
                    sender is ArticleOfMovementViewModel articleViewModel)
                {
                    // For returns, a quantity above the standing material maximum is capped. For
                    // example, with a maximum of 8, entering 12 shows a warning and resets the
                    // quantity to 8. When GetMaxQuantity returns no value, the quantity is left as
                    // entered.
                    if (_movementType == _consts.MovementType.RETURN)
                    {
                        var maxValue = await _standingMaterialDataService.GetMaxQuantity(_movementDataService.CurrentId,
                            articleViewModel.ArticleId);
                        if (maxValue.HasValue && articleViewModel.Quantity > maxValue.Value)
                        {
                            // Detached so that writing the capped value back does not re-enter
                            // this handler and trigger a second check.
                            articleViewModel.PropertyChanged -= OnArticlePropertyChanged;
                            await PopupHelper.ShowMessageAsync
                            (TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Warning"),
                                $"{TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Warning_QuantityCannotExceedStandingMaterial")}: {maxValue}", "OK");
                            articleViewModel.Quantity = maxValue.Value;
                            articleViewModel.PropertyChanged += OnArticlePropertyChanged;
                        }
                    }
                    // Queued once per Id. The stored reference is the row itself, so any later
                    // quantity changes on it are read when UpdateChangedQuantities runs.
                    if (UnsavedArticleOfMovementList.All(x => x.Id != articleViewModel.Id))
                    {
                        UnsavedArticleOfMovementList.Add(articleViewModel);
                    }
                    // The total is recomputed after every accepted or capped quantity change.
                    CalculateTotalWeight();
                }
            });
        }

        /// <summary>
        /// Reads the current movement again from the movement data service and derives from it the
        /// labels, the work package link flag and the delete-all visibility, before recomputing the
        /// total weight.
        /// </summary>
        private async Task UpdateHeader()
        {
            _loggerManager.Start();

            var movementModel = await _movementDataService.GetCurrent();
            await PrepareMovementLabels(movementModel);
            IsLinkedWithWorkPackage = movementModel.WorkPackageId != null;
            // For example, a local movement not yet ready to sync with two rows shows the
            // delete-all button; the same movement with no rows, or one already marked ready,
            // hides it.
            IsDeleteAllVisible = movementModel.IsLocalOnly && !movementModel.IsReadyToSync && ArticleList != null && ArticleList.Any();
            CalculateTotalWeight();

            _loggerManager.End("3083766");
        }

        /// <summary>
        /// Sets the title, the type flag and the two endpoint labels from the movement type.
        /// Delivery shows yard then scaffold, return shows destination yard then source scaffold,
        /// transfer shows source then destination yard, inflow shows supplier then yard, and
        /// outflow shows yard then supplier. A type matching none of these leaves the header
        /// unchanged.
        /// </summary>
        private async Task PrepareMovementLabels(MovementModel movementModel)
        {
            _loggerManager.Start();

            if (movementModel.MovementTypeId == _consts.MovementType.DELIVERY)
            {
                IsDelivery = (movementModel.MovementTypeId == _consts.MovementType.DELIVERY);
                Title = TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Delivery");
                var yardFrom = await _jobsiteManager.GetYard(movementModel.YardFromId);
                var scaffoldTo = await _scaffoldDataService.Get(movementModel.ScaffoldToId);
                LeftLabel = yardFrom.Label;
                RightLabel = scaffoldTo.Label;
            }
            else if (movementModel.MovementTypeId == _consts.MovementType.RETURN)
            {
                // For returns the left label is the destination yard and the right label is the
                // source scaffold, so the yard stays on the left as it does for deliveries.
                IsReturn = (movementModel.MovementTypeId == _consts.MovementType.RETURN);
                Title = TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Return");
                var yardTo = await _jobsiteManager.GetYard(movementModel.YardToId);
                var scaffoldFrom = await _scaffoldDataService.Get(movementModel.ScaffoldFromId);
                LeftLabel = yardTo.Label;
                RightLabel = scaffoldFrom.Label;
            }
            else if (movementModel.MovementTypeId == _consts.MovementType.TRANSFER)
            {
                IsTransfer = (movementModel.MovementTypeId == _consts.MovementType.TRANSFER);
                Title = TranslationService.GetText("group:Mobile_Movement;key:ArticleListPage_Transfer");
                var yardFrom = await _jobsiteManager.GetYard(movementModel.YardFromId);
                var yardto = await _jobsiteManager.GetYard(movementModel.YardToId);
                LeftLabel = yardFrom.Label;
                RightLabel = yardto.Label;
            }
            else if (movementModel.MovementTypeId == _consts.MovementType.INFLOW)
            {
                IsInflow = (movementModel.MovementTypeId == _consts.MovementType.INFLOW);
                Title = TranslationService.GetText("group:Mobile_Main;key:ArticleListPage_Inflow");
                var supplierFrom = await _jobsiteManager.GetSupplier(movementModel.SupplierFromId);
                var yardTo = await _jobsiteManager.GetYard(movementModel.YardToId);
                LeftLabel = supplierFrom.Label;
                RightLabel = yardTo.Label;
            }
            else if (movementModel.MovementTypeId == _consts.MovementType.OUTFLOW)
            {
                IsOutflow = (movementModel.MovementTypeId == _consts.MovementType.OUTFLOW);
                Title = TranslationService.GetText("group:Mobile_Main;key:ArticleListPage_Outflow");
                var yardFrom = await _jobsiteManager.GetYard(movementModel.YardFromId);
                var supplierTo = await _jobsiteManager.GetSupplier(movementModel.SupplierToId);
                LeftLabel = yardFrom.Label;
                RightLabel = supplierTo.Label;
            }

            _loggerManager.End("6420946");
        }

        /// <summary>
        /// Sums quantity times unit weight over all visible rows and formats the result with the
        /// current UI culture. For example, 3 × 2.5 plus 4 × 1.25 gives 12.5, shown as "12.5" or
        /// "12,5" depending on the culture; an empty list gives "0".
        /// </summary>
        private void CalculateTotalWeight()
        {
            var total = 0.0;
            foreach (var article in ArticleList)
            {
                total += (article.Quantity * article.WeightOfOneArticle);
            }
            TotalWeight = total.ToString(CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Clears the current movement id before leaving. If a work package is current and the page
        /// is not read-only, the work package's movements are then checked for readiness to sync
        /// before the base back navigation runs.
        /// </summary>
        public override async Task OnBackButton()
        {
            _loggerManager.Start();
            _movementDataService.SetCurrentId(null);
            if (_workPackageManager.CurrentId != null && PageMode != PageMode.ReadOnly)
            {
                await _lemReadyToSyncValidator.CheckMovement(_workPackageManager.CurrentId);
            }
            await base.OnBackButton();
            _loggerManager.End("9915376");
        }
    }
}
