/*
 * Shows the user's movements grouped by calendar day, with the newest day first, and lets them
 * add, edit, delete or attach pictures to them. On load it reads the saved show-uploaded choice.
 * It then either rebuilds the whole list or patches it for one movement whose id another page left
 * in the navigation bucket. Every row is built through CreateViewModel, which fetches the location
 * labels and runs the harmed check, so a full rebuild makes those lookups once per movement.
 * Groups stay in descending date order, and AddNewGroup relies on that when it places a new day
 * with a binary search.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Movement.DeliveryMovementPage;
using ZalreTia.ViewModel.Movement.InflowMovementPage;
using ZalreTia.ViewModel.Movement.OutflowMovementPage;
using ZalreTia.ViewModel.Movement.PicturePage;
using ZalreTia.ViewModel.Movement.ReturnMovementPage;
using ZalreTia.ViewModel.Movement.TransferMovementPage;
using IOperationHelper = ZalreTia.Interfaces.IOperationHelper;

namespace ZalreTia.ViewModel.Movement.MovementListPage;

public class MovementListPageViewModel : PageViewModel
{
    #region Fields

    private readonly IAppSettingsHelper _appSettings;
    private readonly IConstService _consts;
    private readonly IJobsiteManager _jobsiteManager;
    private readonly IUserManager _userManager;
    private readonly IAppDataContainer _appDataContainer;
    private readonly IMovementDataService _movementDataService;
    private readonly IDataInconsistencyCheckerService _dataInconsistencyCheckerService;
    private readonly IMessageCreatorHelper _messageCreatorHelper;
    private readonly IScaffoldDataService _scaffoldDataService;
    /// <summary>
    /// Each element is one day's group of rows, and no two groups carry the same Date, since both
    /// the rebuild and AddMovement key groups by the Date part.
    /// </summary>
    private ObservableCollection<MovementGroupViewModel> _groupedMovements;
    private ICommand _deliveryMovementAddCommand;
    private ICommand _returnMovementAddCommand;
    private ICommand _transferMovementAddCommand;
    private ICommand _inflowMovementAddCommand;
    private ICommand _outflowMovementAddCommand;
    private ICommand _movementAddCommand;
    private ICommand _movementEditCommand;
    private ICommand _movementDeleteCommand;
    private ICommand _movementLockedCommand;
    private ICommand _showUploadedCommand;
    private ICommand _addPicturesCommand;
    /// <summary>
    /// LoadPage writes this field directly rather than through ShowUploaded, so loading the setting
    /// does not save it back.
    /// </summary>
    private bool _showUploaded;
    private bool _addMovementFabMenuIsExpanded;
    private bool _indicatorRunning;

    #endregion

    #region Constructors

    public MovementListPageViewModel(INavigationService navigationService, ICommandFactory commandFactory,
        IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager,
        IAppSettingsHelper appSettings, IOperationHelper operation, ITranslationService translationService,
        IConstService consts, IJobsiteManager jobsiteManager, IMovementDataService movementDataService,
        IDataInconsistencyCheckerService dataInconsistencyCheckerService, IMessageCreatorHelper messageCreatorHelper,
        IScaffoldDataService scaffoldDataService, IUserManager userManager, IAppDataContainer appDataContainer)
        : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService,
            operation)
    {
        _appSettings = appSettings;
        _consts = consts;
        _jobsiteManager = jobsiteManager;
        _movementDataService = movementDataService;
        _dataInconsistencyCheckerService = dataInconsistencyCheckerService;
        _messageCreatorHelper = messageCreatorHelper;
        _scaffoldDataService = scaffoldDataService;
        _userManager = userManager;
        _appDataContainer = appDataContainer;
    }

    #endregion

    #region Properties

    public bool IsMobilePictureManagementOn => _appDataContainer.IsMobilePictureManagementOn;

    public ObservableCollection<MovementGroupViewModel> GroupedMovements
    {
        // Created empty on first read, so AddMovement, UpdateMovement and RemoveMovementFromView
        // can search and insert before any full rebuild has run.
        get => _groupedMovements ?? (_groupedMovements = []);
        set => SetProperty(ref _groupedMovements, value);
    }

    public bool ShowUploaded
    {
        get => _showUploaded;
        set
        {
            // The setting is saved as "1" or "0" on every assignment, even when the value did not
            // change; LoadPage reads it back by comparing with "1".
            SetProperty(ref _showUploaded, value);
            _appSettings.SaveAppSetting(_consts.AppSettings.SHOW_UPLOADED_MOVEMENTS, value ? "1" : "0");
        }
    }

    public bool AddMovementFABMenuIsExpanded
    {
        get => _addMovementFabMenuIsExpanded;
        set => SetProperty(ref _addMovementFabMenuIsExpanded, value);
    }

    public bool HasMovementDeliveryAccess => _userManager.HasMovementDeliveryAccess;
    public bool HasMovementReturnAccess => _userManager.HasMovementReturnAccess;
    public bool HasMovementTransferAccess => _userManager.HasMovementTransferAccess;
    public bool HasMovementInflowAccess => _userManager.HasMovementInflowAccess;
    public bool HasMovementOutflowAccess => _userManager.HasMovementOutflowAccess;

    #endregion

    #region Commands

    /// <summary>
    /// The list has to be rebuilt because ShowUploaded decides whether GetAll is asked for local
    /// movements only.
    /// </summary>
    public ICommand ShowUploadedCommand => _showUploadedCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
    {
        IsLoadingData = true;
        ShowUploaded = !ShowUploaded;
        await ConstructGroupedList();
        IsLoadingData = false;
    }));

    /// <summary>
    /// Only opens or closes the add menu; each typed add command below closes it again before it
    /// navigates.
    /// </summary>
    public ICommand MovementAddCommand => _movementAddCommand ??= CommandFactory.CreateCommand(() => Operation.UserAction(() =>
    {
        AddMovementFABMenuIsExpanded = !AddMovementFABMenuIsExpanded;
    }));

    public ICommand DeliveryMovementAddCommand => _deliveryMovementAddCommand ??= CommandFactory.CreateCommand(() =>
        Operation.UserActionAsync(async () =>
        {
            AddMovementFABMenuIsExpanded = false;
            await NavigationService.PushViewAsync(typeof(DeliveryMovementPageViewModel).ToString());
        }));

    public ICommand ReturnMovementAddCommand => _returnMovementAddCommand ??= CommandFactory.CreateCommand(() =>
        Operation.UserActionAsync(async () =>
        {
            AddMovementFABMenuIsExpanded = false;
            await NavigationService.PushViewAsync(typeof(ReturnMovementPageViewModel).ToString());
        }));

    public ICommand TransferMovementAddCommand => _transferMovementAddCommand ??= CommandFactory.CreateCommand(() =>
        Operation.UserActionAsync(async () =>
        {
            AddMovementFABMenuIsExpanded = false;
            await NavigationService.PushViewAsync(typeof(TransferMovementPageViewModel).ToString());
        }));

    public ICommand InflowMovementAddCommand => _inflowMovementAddCommand ??= CommandFactory.CreateCommand(() =>
        Operation.UserActionAsync(async () =>
        {
            AddMovementFABMenuIsExpanded = false;
            // Inflow and outflow navigate through the PushViewAsync overload that takes the Type,
            // while delivery, return and transfer pass the type's name as a string.
            await NavigationService.PushViewAsync(typeof(InflowMovementPageViewModel));
        }));

    public ICommand OutflowMovementAddCommand => _outflowMovementAddCommand ??= CommandFactory.CreateCommand(() =>
        Operation.UserActionAsync(async () =>
        {
            AddMovementFABMenuIsExpanded = false;
            await NavigationService.PushViewAsync(typeof(OutflowMovementPageViewModel));
        }));

    public ICommand MovementEditCommand => _movementEditCommand ??= CommandFactory.CreateCommand<MovementViewModel>(
        movement => Operation.UserActionAsync(async () =>
        {
            if (movement != null)
            {
                // The current id is set on the data service before any navigation, so the edit
                // page pushed below can find which movement to open; it is set even when the type
                // matches none of the branches.
                _movementDataService.SetCurrentId(movement.Id);

                if (movement.IsHarmed)
                {
                    var message = _messageCreatorHelper.PrepareHarmedMessage(movement.HarmedCodes);

                    // The harmed warning is awaited, so the edit page opens only after the user
                    // closes the message.
                    await PopupHelper.ShowMessageAsync(
                        TranslationService.GetText("group:Mobile_Movement;key:MovementListPage_Message_IsHarmed_Confirmation"),
                        message,
                        TranslationService.GetText("group:Mobile_Movement;key:MovementListPage_Message_IsHarmed_OK"));
                }

                if (movement.MovementType == _consts.MovementType.DELIVERY)
                    await NavigationService.PushViewAsync(typeof(DeliveryMovementPageViewModel).ToString());

                else if (movement.MovementType == _consts.MovementType.RETURN)
                    await NavigationService.PushViewAsync(typeof(ReturnMovementPageViewModel).ToString());

                else if (movement.MovementType == _consts.MovementType.TRANSFER)
                    await NavigationService.PushViewAsync(typeof(TransferMovementPageViewModel).ToString());

                else if (movement.MovementType == _consts.MovementType.INFLOW)
                    await NavigationService.PushViewAsync(typeof(InflowMovementPageViewModel));

                else if (movement.MovementType == _consts.MovementType.OUTFLOW)
                    await NavigationService.PushViewAsync(typeof(OutflowMovementPageViewModel));
            }
        }));

    public ICommand MovementDeleteCommand => _movementDeleteCommand ??= CommandFactory.CreateCommand<MovementViewModel>(movement =>
        Operation.UserActionAsync(async () =>
        {
            // Nothing changes unless the user confirms; the loading flag then covers both the
            // removal from view and the stored delete.
            if (await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText("group:Mobile_Movement;key:MovementListPage_Message_Delete_Confirmation"),
                    TranslationService.GetText("group:Mobile_Movement;key:MovementListPage_Message_Delete_AreYouSureToDeleteMovement"),
                    TranslationService.GetText("group:Mobile_Movement;key:MovementListPage_Message_Delete_OK"),
                    TranslationService.GetText("group:Mobile_Movement;key:MovementListPage_Message_Delete_Cancel")))
            {
                IsLoadingData = true;
                await DeleteMovement(movement.Id);
                IsLoadingData = false;
            }
        }));

    /// <summary>
    /// Takes no parameter and only shows the read-only notice; the text says movements become
    /// read-only after synchronization, which matches CreateViewModel marking rows that are not
    /// local-only as read-only.
    /// </summary>
    public ICommand MovementLockedCommand => _movementLockedCommand ??= CommandFactory.CreateCommand(() => Operation.UserActionAsync(() =>
        PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Movement;key:MovementListPage_Message_ReadOnly_Information"),
            TranslationService.GetText("group:Mobile_Movement;key:MovementListPage_Message_ReadOnly_MovementIsReadOnlyAfterSynchronization"), "OK")));

    public ICommand AddPicturesCommand => _addPicturesCommand ??= CommandFactory.CreateCommand<MovementViewModel>(movement =>
        Operation.UserActionAsync(async () =>
        {
            // With no row passed, the logger's End is called and nothing else happens.
            if (movement == null)
            {
                _loggerManager.End();
                return;
            }

            // As in MovementEditCommand, the current id is set before the pictures page is pushed.
            _movementDataService.SetCurrentId(movement.Id);
            await NavigationService.PushViewAsync(
                typeof(MovementPicturesPageViewModel));
        }));

    #endregion

    #region Public Methods

    /// <summary>
    /// Only one bucket path runs per load: a new-movement id wins, an edit id is looked up only
    /// when no new id was found, and with neither the whole list is rebuilt. For example, returning
    /// from an add page with a new id adds just that row to its day and skips the rebuild.
    /// </summary>
    protected override async Task LoadPage()
    {
        _loggerManager.Start();

        IsLoadingData = true;

        // Assigning the field and raising the change by hand refreshes the binding without calling
        // the setter, which would save the setting again.
        _showUploaded = _appSettings
            .GetAppSettingOrDefault(_consts.AppSettings.SHOW_UPLOADED_MOVEMENTS, "0")
            .IsEqualTo("1");

        OnPropertyChanged(nameof(ShowUploaded));

        // The base load runs after ShowUploaded is known and before the bucket is read, so any
        // list rebuild below uses the restored filter.
        await base.LoadPage();

        var newId = NavigationService.TakeFromBucket<string>(BucketItem.NewMovementId, this);

        if (string.IsNullOrEmpty(newId))
        {
            var editId = NavigationService.TakeFromBucket<string>(BucketItem.EditMovementId, this);

            if (string.IsNullOrEmpty(editId))
                await ConstructGroupedList();
            else
                await UpdateMovement(editId);
        }
        else
        {
            await AddMovement(newId);
        }

        IsLoadingData = false;

        _loggerManager.End();
    }

    public override async Task OnLoading()
    {
        _loggerManager.Start();
        // LoadPage runs to completion before the base OnLoading is awaited.
        await LoadPage();
        await base.OnLoading();
        _loggerManager.End();
    }

    #endregion

    #region Private Methods

    private async Task ConstructGroupedList()
    {
        _loggerManager.Start();
        IEnumerable<MovementGroupViewModel> groups = await GetGroupedMovementViewModelList();
        // A new collection replaces the old one, so the view gets a single property change rather
        // than one change per group.
        GroupedMovements = new ObservableCollection<MovementGroupViewModel>(groups);
        _loggerManager.End();
    }

    private async Task AddMovement(string movementId)
    {
        MovementModel movementModel = await _movementDataService.Get(movementId);

        // The date is parsed with the current culture, and a date that does not parse throws. The
        // group lookup compares the Date part, which is how full rebuilds key the groups, so a date
        // string carrying a time of day still finds its day.
        var date = DateTime.Parse(movementModel.Date).Date;
        // SingleOrDefault would throw if two groups shared a date, so the list relies on one group
        // per day.
        MovementGroupViewModel updateGroup = GroupedMovements.SingleOrDefault(x => x.Date == date);

        if (updateGroup == null)
        {
            updateGroup = AddNewGroup(date);
        }

        MovementViewModel viewModel = await CreateViewModel(movementModel);
        // Index 0 puts the new row at the top of its day's group.
        updateGroup.Insert(0, viewModel);
    }

    /// <summary>
    /// The outcome depends on the stored record. If it no longer exists, the row is removed. If it
    /// exists but no row has its id, it is added as new. Otherwise its row is rebuilt in place at
    /// the same position.
    /// </summary>
    private async Task UpdateMovement(string movementId)
    {
        MovementModel movementModel = await _movementDataService.Get(movementId);

        if (movementModel == null)
        {
            RemoveMovementFromView(movementId);
        }
        else if (!GroupedMovements.Any(group => group.Any(x => x.Id == movementId)))
        {
            // A new movement edited again through the tabs comes back as edited, not as new.
            await AddMovement(movementId);
        }
        else
            foreach (MovementGroupViewModel group in GroupedMovements)
                for (var index = 0; index < group.Count; index++)
                    if (group[index].Id == movementId)
                    {
                        // The break leaves only the inner loop, so the remaining groups are still
                        // scanned, although the id has already been found.
                        group[index] = await CreateViewModel(movementModel);
                        break;
                    }
    }

    private async Task DeleteMovement(string movementId)
    {
        // The row leaves the view before the stored delete is awaited, so the list updates even
        // while the delete is still running.
        RemoveMovementFromView(movementId);

        await _movementDataService.Delete(movementId, true);
    }
    
    private void RemoveMovementFromView(string movementId)
    {
        // Walking backwards means that removing an emptied group does not shift the groups still
        // to be visited; the loop stops after the first group holding the id.
        for (int i = GroupedMovements.Count - 1; i >= 0; i--)
        {
            MovementGroupViewModel group = GroupedMovements[i];
            MovementViewModel movement = group.SingleOrDefault(x => x.Id == movementId);

            if (movement != null)
            {
                group.Remove(movement);

                if (group.Count == 0)
                    GroupedMovements.Remove(group);

                break;
            }
        }
    }

    private async Task<IEnumerable<MovementGroupViewModel>> GetGroupedMovementViewModelList()
    {
        _loggerManager.Start();
        // With ShowUploaded off, only local movements are requested, so uploaded ones drop out of
        // the list.
        var movementModelList =
            await _movementDataService.GetAll(localOnly: !ShowUploaded);

        var movementList = new List<MovementViewModel>();

        foreach (MovementModel movementModel in movementModelList)
        {
            MovementViewModel viewModel = await CreateViewModel(movementModel);
            movementList.Add(viewModel);
        }

        // OrderBy puts editable rows (IsReadOnly false) first, and GroupBy keeps that order inside
        // each group, so every day lists local movements before uploaded ones. The days are then
        // sorted newest first. For example, a local and an uploaded row on a later day, plus an
        // uploaded row on an earlier day, give two groups: the later day [local, uploaded], then
        // the earlier day [uploaded].
        IOrderedEnumerable<IGrouping<DateTime, MovementViewModel>> movementByGroup = movementList
            .OrderBy(x => x.IsReadOnly)
            .GroupBy(x => DateTime.Parse(x.Date).Date)
            .OrderByDescending(x => x.Key.Date);

        // Select is lazy, so the groups are only built when ConstructGroupedList copies them into
        // the ObservableCollection, after End has already been logged here.
        IEnumerable<MovementGroupViewModel> movementGroupedViewModelList = movementByGroup
            .Select(group => new MovementGroupViewModel(group.ToList()) { Date = group.Key.Date });
        _loggerManager.End();

        return movementGroupedViewModelList;
    }

    private async Task<MovementViewModel> CreateViewModel(MovementModel movementModel)
    {
        // Labels and the harmed result are fetched one after the other for each movement.
        Tuple<string, string> labels = await PrepareMovementLabels(movementModel);
        HarmedResult harmedResult = await _dataInconsistencyCheckerService.IsMovementHarmed(movementModel.Id);

        var viewModel = new MovementViewModel
        {
            Id = movementModel.Id,
            LeftLabel = labels.Item1,
            RightLabel = labels.Item2,
            IsDeleted = movementModel.IsDeleted,
            Date = movementModel.Date,
            MovementType = movementModel.MovementTypeId,
            IsReadOnly = !movementModel.IsLocalOnly,
            IsHarmed = harmedResult.IsHarmed,
            HarmedCodes = harmedResult.HarmedCodes,
            IsDelivery = movementModel.MovementTypeId == _consts.MovementType.DELIVERY,
            IsReturn = movementModel.MovementTypeId == _consts.MovementType.RETURN,
            IsTransfer = movementModel.MovementTypeId == _consts.MovementType.TRANSFER,
            IsInflow = movementModel.MovementTypeId == _consts.MovementType.INFLOW,
            IsOutflow = movementModel.MovementTypeId == _consts.MovementType.OUTFLOW,
            IsReadyToSync = movementModel.IsReadyToSync,
            IsLinkedWithWorkPackage = movementModel.WorkPackageId != null
        };
        
        return viewModel;
    }

    private MovementGroupViewModel AddNewGroup(DateTime date)
    {
        var newGroup = new MovementGroupViewModel { Date = date };
        // The insert index is computed against the current order, so the group lands in its
        // descending date position and no re-sort is needed.
        int insertIndex = FindInsertIndex(newGroup.Date);

        GroupedMovements.Insert(insertIndex, newGroup);
        return newGroup;
    }

    /// <summary>
    /// Binary search over groups sorted newest first. It moves right while the middle group is
    /// later than the date, and returns the first index whose date is not later. For example, with
    /// days 10, 8 and 5 of one month and day 7 to insert: middle 1 (day 8) is later, so left
    /// becomes 2; middle 2 (day 5) is not later, so right becomes 1; the result is 2, between days
    /// 8 and 5. An empty list returns 0.
    /// </summary>
    private int FindInsertIndex(DateTime dateToInsert)
    {
        int left = 0;
        int right = GroupedMovements.Count - 1;

        while (left <= right)
        {
            int middle = left + (right - left) / 2;

            if (GroupedMovements[middle].Date > dateToInsert)
                left = middle + 1;
            else
                right = middle - 1;
        }

        return left;
    }

    /// <summary>
    /// The left label is the yard or supplier named first for each type. For delivery and return,
    /// the yard is on the left and the scaffold on the right whichever way material moves; for
    /// delivery that is the source yard, for return the destination yard. Transfer shows from-yard
    /// and to-yard, inflow shows supplier and yard, and outflow shows yard and supplier. A type id
    /// matching none of these leaves both labels empty.
    /// </summary>
    private async Task<Tuple<string, string>> PrepareMovementLabels(MovementModel movementModel)
    {
        _loggerManager.Start();
        var leftLabel = string.Empty;
        var rightLabel = string.Empty;

        if (movementModel.MovementTypeId == _consts.MovementType.DELIVERY)
        {
            YardModel yard = await _jobsiteManager.GetYard(movementModel.YardFromId);
            ScaffoldModel scaffold = await _scaffoldDataService.Get(movementModel.ScaffoldToId);
            leftLabel = yard.Label;
            rightLabel = scaffold.Label;
        }
        else if (movementModel.MovementTypeId == _consts.MovementType.RETURN)
        {
            YardModel yard = await _jobsiteManager.GetYard(movementModel.YardToId);
            ScaffoldModel scaffold = await _scaffoldDataService.Get(movementModel.ScaffoldFromId);
            leftLabel = yard.Label;
            rightLabel = scaffold.Label;
        }
        else if (movementModel.MovementTypeId == _consts.MovementType.TRANSFER)
        {
            YardModel yardFrom = await _jobsiteManager.GetYard(movementModel.YardFromId);
            YardModel yardTo = await _jobsiteManager.GetYard(movementModel.YardToId);

            leftLabel = yardFrom.Label;
            rightLabel = yardTo.Label;
        }
        else if (movementModel.MovementTypeId == _consts.MovementType.INFLOW)
        {
            SupplierModel supplierFrom = await _jobsiteManager.GetSupplier(movementModel.SupplierFromId);
            YardModel yardTo = await _jobsiteManager.GetYard(movementModel.YardToId);

            leftLabel = supplierFrom.Label;
            rightLabel = yardTo.Label;
        }
        else if (movementModel.MovementTypeId == _consts.MovementType.OUTFLOW)
        {
            YardModel yardFrom = await _jobsiteManager.GetYard(movementModel.YardFromId);
            SupplierModel supplierTo = await _jobsiteManager.GetSupplier(movementModel.SupplierToId);
            leftLabel = yardFrom.Label;
            rightLabel = supplierTo.Label;
        }
        
        _loggerManager.End();

        return new Tuple<string, string>(leftLabel, rightLabel);
    }

    #endregion
}
