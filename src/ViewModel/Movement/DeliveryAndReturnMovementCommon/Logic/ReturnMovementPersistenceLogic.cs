/*
 * Loads and saves a return movement. The shared work is delegated to the base delivery and return
 * persistence logic, whose MovementModel this class reads and writes through _movementModel. Save
 * lets the base fill the model from the page state, then sets the return-specific fields: yard as
 * destination, and scaffold and requisition as sources. GetInitialPageState either asks the base
 * for a fresh state or rebuilds one from the stored model. It looks up each referenced yard,
 * scaffold and requisition locally or through the managers and data services, depending on
 * IsLocalOnly.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic
{
    public class ReturnMovementPersistenceLogic : IReturnMovementPersistenceLogic
    {
        private readonly IMovementDataService _movementDataService;
        private readonly IConstService _consts;
        private readonly IAppDataContainer _data;
        private readonly IJobsiteManager _jobsiteManager;
        private readonly IScaffoldDataService _scaffoldDataService;
        private readonly IAppSettingsHelper _appSettingsHelper;
        private readonly IDataRetentionHelper _dataRetention;
        /// <summary>
        /// This is a property, not a field. Each access reads the base logic's current
        /// MovementModel, so changes the base makes are seen here.
        /// </summary>
        private MovementModel _movementModel => BaseDeliveryAndReturnMovementPersistenceLogic.MovementModel;
        public IBaseDeliveryAndReturnMovementPersistenceLogic BaseDeliveryAndReturnMovementPersistenceLogic { get; }

        public ReturnMovementPersistenceLogic(IBaseDeliveryAndReturnMovementPersistenceLogic basePersistenceLogic, IMovementDataService movementDataService, 
            IConstService consts, IAppDataContainer data, IJobsiteManager jobsiteManager, IScaffoldDataService scaffoldDataService, 
            IAppSettingsHelper appSettingsHelper, IDataRetentionHelper dataRetention)
        {
            BaseDeliveryAndReturnMovementPersistenceLogic = basePersistenceLogic;

            _movementDataService = movementDataService;
            _consts = consts;
            _data = data;
            _jobsiteManager = jobsiteManager;
            _scaffoldDataService = scaffoldDataService;
            _appSettingsHelper = appSettingsHelper;
            _dataRetention = dataRetention;
        }

        public async Task Init()
        {
            // Only forwards to the base logic. IsLocalOnly and IsNew are also read from the base.
            await BaseDeliveryAndReturnMovementPersistenceLogic.Init();
        }

        public bool IsLocalOnly => BaseDeliveryAndReturnMovementPersistenceLogic.IsLocalOnly;

        public bool IsNew => BaseDeliveryAndReturnMovementPersistenceLogic.IsNew;

        public async Task Save(DeliveryAndReturnMovementPageState pageState)
        {
            // The base fill runs first, so the return-specific assignments below take precedence
            // over anything it set.
            BaseDeliveryAndReturnMovementPersistenceLogic.FillMovementModel(pageState);

            _movementModel.MovementTypeId = _consts.MovementType.RETURN;

            // A missing selection stores a null id, replacing any earlier value.
            _movementModel.YardToId = pageState.SelectedYard?.Id;

            _movementModel.ScaffoldFromId = pageState.SelectedScaffold?.Id;

            _movementModel.RequisitionFromId = pageState.SelectedRequisition?.Id;

            await _movementDataService.Save(_movementModel);
        }

        public async Task<DeliveryAndReturnMovementPageState> GetInitialPageState()
        {
            // A new movement gets the base default state for RETURN, seeded with the current data
            // retention date.
            if (BaseDeliveryAndReturnMovementPersistenceLogic.IsNew)
            {
                return BaseDeliveryAndReturnMovementPersistenceLogic.GetNewInitialPageState(
                    _consts.MovementType.RETURN, 
                    await _dataRetention.GetDataRetentionDate());
            }
            return await GetNotNewInitialPageState();
        }

        private async Task<DeliveryAndReturnMovementPageState> GetNotNewInitialPageState()
        {
            DropDownViewModel selectedYard = null;

            DropDownViewModel selectedScaffold = null;

            RequisitionViewModel selectedRequisition = null;

            // Each id is resolved against the in-memory container when IsLocalOnly, otherwise
            // through the manager or data service. An id that resolves to nothing leaves the
            // selection null without any error.
            if (!string.IsNullOrEmpty(_movementModel.YardToId))
            {
                var yard = BaseDeliveryAndReturnMovementPersistenceLogic.IsLocalOnly
                    ? _data.YardModels.FirstOrDefault(x => x.Id.Equals(_movementModel.YardToId))
                    : await _jobsiteManager.GetYard(_movementModel.YardToId);

                if (yard != null)
                {
                    selectedYard = new DropDownViewModel
                    {
                        Id = yard.Id,
                        Label = yard.Label,
                        IsDeleted = yard.IsDeleted,
                    };
                }
            }

            if (!string.IsNullOrEmpty(_movementModel.ScaffoldFromId))
            {
                var scaffold = BaseDeliveryAndReturnMovementPersistenceLogic.IsLocalOnly
                    ? _data.ScaffoldModels.FirstOrDefault(x => x.Id.Equals(_movementModel.ScaffoldFromId))
                    : await _scaffoldDataService.Get(_movementModel.ScaffoldFromId);

                if (scaffold != null)
                {
                    selectedScaffold = new DropDownViewModel
                    {
                        Id = scaffold.Id,
                        Label = scaffold.Label,
                        IsDeleted = scaffold.IsDeleted,
                    };
                }
            }

            if (!string.IsNullOrEmpty(_movementModel.RequisitionFromId))
            {
                var requisition = BaseDeliveryAndReturnMovementPersistenceLogic.IsLocalOnly
                    ? _data.RequisitionModels.FirstOrDefault(x => x.Id.Equals(_movementModel.RequisitionFromId))
                    : await _jobsiteManager.GetRequisition(_movementModel.RequisitionFromId);

                if (requisition != null)
                {
                    // Scaffold is the view model built above from ScaffoldFromId, not a lookup of
                    // the requisition's own scaffold. It is null if that id was empty or not
                    // found.
                    selectedRequisition = new RequisitionViewModel
                    {
                        Id = requisition.Id,
                        Label = requisition.Label,
                        IsDeleted = requisition.IsDeleted,
                        Scaffold = selectedScaffold,
                        ActualDate = requisition.ActualDate,
                        RequisitionDate = requisition.Date
                    };
                }
            }

            // An empty stored date falls back to today. DateTime.Parse uses the current culture
            // and throws FormatException on unparsable text.
            var date = !string.IsNullOrEmpty(_movementModel.Date) ? DateTime.Parse(_movementModel.Date) : DateTime.Today;

            // Arguments are positional, so their order must match the constructor. IsReadyToSync
            // is carried over from the stored model. PageMode None and ChangeSource NotSet are
            // passed, and NotSet matches no case in GetControlIsEnabled, so the requisition picker
            // keeps RequisitionIsEnabled there.
            return new DeliveryAndReturnMovementPageState(
                    await _dataRetention.GetDataRetentionDate(),
                    _consts.MovementType.RETURN, 
                    null,
                    null, 
                    null, 
                    selectedYard, 
                    selectedScaffold,
                    selectedRequisition,
                    date,
                    _movementModel.Comment,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    true,
                    false,
                    false,
                    false,
                    false,
                    _movementModel.IsReadyToSync,
                    PageMode.None,
                    MovementChangeSource.NotSet,
                    BaseDeliveryAndReturnMovementPersistenceLogic.GetInvokeSource());
        }
    }
}
