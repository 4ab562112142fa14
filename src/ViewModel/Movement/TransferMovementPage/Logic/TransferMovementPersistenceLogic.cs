/*
 * Builds and saves transfer movements and produces the initial state of the transfer page.
 * GetInitialPageState chooses between a fresh state for a new movement and one rebuilt from the
 * stored movement, fetching the data retention date in both cases. Save copies date, comment, work
 * package id and ready-to-sync flag into the MovementModel held by the base persistence logic,
 * stamps the transfer type and yard ids, and passes the model to the movement data service.
 */
using AutoMapper;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer;
using MovementModel = ZalreTia.CommonNoninjectables.Models.MovementModel;

namespace ZalreTia.ViewModel.Movement.TransferMovementPage.Logic;

public class TransferMovementPersistenceLogic : CommonMovementPersistenceLogic, ITransferMovementPersistenceLogic
{
    #region constructor

    private readonly IMovementDataService _movementDataService;
    private readonly IConstService _consts;
    private readonly IAppDataContainer _data;
    private readonly IJobsiteManager _jobsiteManager;
    private readonly IAppSettingsHelper _appSettingsHelper;
    private readonly IDataRetentionHelper _dataRetention;

    public TransferMovementPersistenceLogic(IMovementDataService movementDataService, IConstService consts, IAppDataContainer data,
        IJobsiteManager jobsiteManager, IAppSettingsHelper appSettingsHelper, IWorkPackageManager workPackageManager,
        ILemManager lemManager, IArticlesOfMovementDataService articlesOfMovementDataService, IDataRetentionHelper dataRetention)
        : base(movementDataService, workPackageManager, data, lemManager, articlesOfMovementDataService)
    {
        _movementDataService = movementDataService;
        _consts = consts;
        _data = data;
        _jobsiteManager = jobsiteManager;
        _appSettingsHelper = appSettingsHelper;
        _dataRetention = dataRetention;
    }
    #endregion constructor

    #region Members

    /// <summary>
    /// Reads the base MovementModel property on each access, so this alias and the writes in
    /// FillMovementModel target whatever object that property returns.
    /// </summary>
    private MovementModel _movementModel => MovementModel;
    private LemModel _lemModel;
    /// <summary>
    /// When set, GetNewInitialPageState takes its date from _lemModel, and FillMovementModel stores
    /// this work package's id on the movement.
    /// </summary>
    private WorkPackageModel _workPackageModel;
    #endregion Members

    public async Task Save(TransferMovementPageState pageState)
    {
        // Shared fields are written first; the transfer type and yard ids follow.
        FillMovementModel(pageState);

        _movementModel.MovementTypeId = _consts.MovementType.TRANSFER;

        // No yard selected stores a null id rather than failing.
        _movementModel.YardFromId = pageState.SelectedYardFrom?.Id;
        _movementModel.YardToId = pageState.SelectedYardTo?.Id;

        await _movementDataService.Save(_movementModel);
    }

    public async Task<TransferMovementPageState> GetInitialPageState()
    {
        if (IsNew)
        {
            var movementType = _consts.MovementType.TRANSFER; //transfer
            var dateRetentionDate = await _dataRetention.GetDataRetentionDate();
            return GetNewInitialPageState(movementType, dateRetentionDate);
        }
        return await GetNotNewInitialPageState();
    }

    /// <summary>
    /// Both branches give a state with no yards or comment, page mode None and change source
    /// NotSet. With a work package the date is parsed from _lemModel.Date and the invoke source
    /// comes from GetInvokeSource; without one the date is today and the invoke source is NotSet.
    /// </summary>
    public TransferMovementPageState GetNewInitialPageState(string movementType, DateTime dateRetentionDate)
    {
        if (_workPackageModel != null)
        {
            DropDownViewModel scaffold = null;
            DateTime date;
            if (!string.IsNullOrEmpty(_workPackageModel.ScaffoldId))
            {
                // First throws if the scaffold id is not among the cached scaffold models.
                var scaffoldModel = _data.ScaffoldModels.First(x => x.Id == _workPackageModel.ScaffoldId);
                scaffold = new DropDownViewModel { Id = scaffoldModel.Id, Label = scaffoldModel.Label, IsDeleted = scaffoldModel.IsDeleted };
            }

            if (!string.IsNullOrEmpty(_workPackageModel.RequisitionId))
            {
                var requisitionModel = _data.RequisitionModels.First(x => x.Id == _workPackageModel.RequisitionId);
                var requisition = new RequisitionViewModel
                { Id = requisitionModel.Id, Label = requisitionModel.Label, IsDeleted = requisitionModel.IsDeleted, Scaffold = scaffold, };
            }

            // Needs _lemModel to be set whenever a work package is; DateTime.Parse uses the
            // current culture and throws on text it cannot parse.
            date = DateTime.Parse(_lemModel.Date);
            return new TransferMovementPageState(dateRetentionDate, movementType, null, null, null, null, date, null, true, true,
            true, true, true, true, false, false, false, false, PageMode.None, MovementChangeSource.NotSet, GetInvokeSource());
        }

        return new TransferMovementPageState(dateRetentionDate, movementType, null, null, null, null, DateTime.Today, null, true, true, true, true,
           true, true, false, false, false, false, PageMode.None, MovementChangeSource.NotSet, MovementInvokeSource.NotSet);
    }

    public void FillMovementModel(TransferMovementPageState pageState)
    {
        // ToSqLiteDateFormat turns the picked date into the stored string form; WorkPackageId
        // stays null without a work package.
        MovementModel.Date = pageState.Date.ToSqLiteDateFormat();
        MovementModel.Comment = pageState.Comment;
        MovementModel.WorkPackageId = _workPackageModel?.Id;
        MovementModel.IsReadyToSync = pageState.IsReadyToSync;
    }


    public bool IsReadyToSyncControlEnabled(TransferMovementPageState pageState)
    {
        // All three must hold. For example, in Edit mode with articles assigned but
        // YardToIsMandatory true and no destination chosen, AreMovementMetadataValid returns false
        // and the control stays disabled.
        return pageState.PageMode == PageMode.Edit && IsAnyArticleAssign && AreMovementMetadataValid(pageState);
    }

    private async Task<TransferMovementPageState> GetNotNewInitialPageState()
    {
        DropDownViewModel selectedYardFrom = null;
        DropDownViewModel selectedYardTo = null;

        // Local-only movements resolve yards from the cached YardModels, others through the
        // jobsite manager; a yard that cannot be found leaves the selection null.
        if (!string.IsNullOrEmpty(_movementModel.YardFromId))
        {
            YardModel yardFrom;
            if (IsLocalOnly)
            {
                yardFrom = _data.YardModels.FirstOrDefault(x => x.Id.Equals(_movementModel.YardFromId));
            }
            else
            {
                yardFrom = await _jobsiteManager.GetYard(_movementModel.YardFromId);
            }

            if (yardFrom != null)
            {
                selectedYardFrom = new DropDownViewModel { Id = yardFrom.Id, Label = yardFrom.Label, IsDeleted = yardFrom.IsDeleted };
            }
        }

        if (!string.IsNullOrEmpty(_movementModel.YardToId))
        {
            YardModel yardTo;
            if (IsLocalOnly)
            {
                yardTo = _data.YardModels.FirstOrDefault(x => x.Id.Equals(_movementModel.YardToId));
            }
            else
            {
                yardTo = await _jobsiteManager.GetYard(_movementModel.YardToId);
            }

            if (yardTo != null)
            {
                selectedYardTo = new DropDownViewModel { Id = yardTo.Id, Label = yardTo.Label, IsDeleted = yardTo.IsDeleted };
            }
        }

        // An empty stored date falls back to today.
        var date = !string.IsNullOrEmpty(_movementModel.Date) ? DateTime.Parse(_movementModel.Date) : DateTime.Today;

        // Unlike the new-movement states, this one carries the stored yards, comment and
        // ready-to-sync flag, the last in the place where new states pass false.
        return new TransferMovementPageState(await _dataRetention.GetDataRetentionDate(), _consts.MovementType.TRANSFER, null, null,
            selectedYardFrom, selectedYardTo, date, _movementModel.Comment, true, true, true, true, true, true, false,
            false, false, _movementModel.IsReadyToSync, PageMode.None, MovementChangeSource.NotSet, GetInvokeSource());
    }

    private bool AreMovementMetadataValid(TransferMovementPageState pageState)
    {
        // Only yards flagged mandatory are checked; an optional yard may stay empty.
        if (pageState.YardFromIsMandatory && pageState.SelectedYardFrom == null)
        {
            return false;
        }

        if (pageState.YardToIsMandatory && pageState.SelectedYardTo == null)
        {
            return false;
        }

        return true;
    }
}
