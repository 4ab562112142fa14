/*
 * Loads and saves delivery movements by wrapping the shared base persistence logic rather than
 * inheriting from it. New movements get their initial page state from the base logic. Existing
 * ones are rebuilt from the stored movement model, resolving yard, scaffold and requisition either
 * from local app data or through the jobsite manager and scaffold data service. Saving fills the
 * common fields through the base logic, then adds the delivery type and ids to the same movement
 * model before passing it to the movement data service.
 */
using ZalreTia.CommonNoninjectables;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic
{
    public class DeliveryMovementPersistenceLogic :
        IDeliveryMovementPersistenceLogic,
        IPersistenceLogic<DeliveryAndReturnMovementPageState>
    {
        private readonly IMovementDataService _movementDataService;
        private readonly IConstService _consts;
        private readonly IAppDataContainer _data;
        private readonly IJobsiteManager _jobsiteManager;
        private readonly IScaffoldDataService _scaffoldDataService;
        private readonly IAppSettingsHelper _appSettingsHelper;
        private readonly IDataRetentionHelper _dataRetention;


        public DeliveryMovementPersistenceLogic(
            IBaseDeliveryAndReturnMovementPersistenceLogic basePersistenceLogic,
            IMovementDataService movementDataService,
            IConstService consts,
            IAppDataContainer data,
            IJobsiteManager jobsiteManager,
            IScaffoldDataService scaffoldDataService,
            IAppSettingsHelper appSettingsHelper,
            IDataRetentionHelper dataRetention
        )
        {            
            _movementDataService = movementDataService;
            _consts = consts;
            _data = data;
            _jobsiteManager = jobsiteManager;
            _scaffoldDataService = scaffoldDataService;
            _appSettingsHelper = appSettingsHelper;

            BaseDeliveryAndReturnMovementPersistenceLogic = basePersistenceLogic;
            _dataRetention = dataRetention;
        }

        /// <summary>
        /// Only forwards to the base logic, whose IsNew, IsLocalOnly and movement model the other
        /// members read afterwards.
        /// </summary>
        public async Task Init()
        {
            await BaseDeliveryAndReturnMovementPersistenceLogic.Init();
        }

        public IBaseDeliveryAndReturnMovementPersistenceLogic BaseDeliveryAndReturnMovementPersistenceLogic { get; }

        public bool IsLocalOnly => BaseDeliveryAndReturnMovementPersistenceLogic.IsLocalOnly;

        public bool IsNew => BaseDeliveryAndReturnMovementPersistenceLogic.IsNew;

        /// <summary>
        /// Reads the base logic's MovementModel on every access, so Save writes into the model held
        /// by the base logic.
        /// </summary>
        private MovementModel _movementModel => BaseDeliveryAndReturnMovementPersistenceLogic.MovementModel;

        public async Task Save(DeliveryAndReturnMovementPageState pageState)
        {
            // The base fill writes date, comment, work package and ready-to-sync. The lines after
            // it add the delivery fields: the yard is stored as the source id, the scaffold and
            // requisition as destination ids, and a cleared selection writes a null id.
            BaseDeliveryAndReturnMovementPersistenceLogic.FillMovementModel(pageState);
            _movementModel.MovementTypeId = _consts.MovementType.DELIVERY;
            _movementModel.YardFromId = pageState.SelectedYard?.Id;
            _movementModel.ScaffoldToId = pageState.SelectedScaffold?.Id;
            _movementModel.RequisitionToId = pageState.SelectedRequisition?.Id;

            await _movementDataService.Save(_movementModel);
        }

        public async Task<DeliveryAndReturnMovementPageState> GetInitialPageState()
        {
            if (BaseDeliveryAndReturnMovementPersistenceLogic.IsNew)
            {
                IBaseDeliveryAndReturnMovementPersistenceLogic basePersistenceLogic =
                    BaseDeliveryAndReturnMovementPersistenceLogic;
                // New deliveries use the delivery movement type and await the data retention date,
                // which becomes the state's MinRetentionDate.
                string returnMovementTypeValue = _consts.MovementType.DELIVERY;

                return basePersistenceLogic.GetNewInitialPageState(
                    returnMovementTypeValue,
                    await _dataRetention.GetDataRetentionDate()
                );
            }

            return await GetNotNewInitialPageState();
        }

        private async Task<DeliveryAndReturnMovementPageState> GetNotNewInitialPageState()
        {
            DropDownViewModel selectedYard = null;
            DropDownViewModel selectedScaffold = null;
            RequisitionViewModel selectedRequisition = null;
            // Each lookup is skipped for an empty id. A local-only movement searches the in-memory
            // app data; otherwise the record is fetched through the jobsite manager or scaffold
            // data service. A null result leaves the selection null instead of failing.
            if (!string.IsNullOrEmpty(_movementModel.YardFromId))
            {
                var yard = BaseDeliveryAndReturnMovementPersistenceLogic.IsLocalOnly
                    ? _data.YardModels
                        .FirstOrDefault(x => x.Id.Equals(_movementModel.YardFromId))
                    : await _jobsiteManager.GetYard(_movementModel.YardFromId);

                if (yard != null)
                {
                    selectedYard = new DropDownViewModel
                    {
                        Id = yard.Id,
                        Label = yard.Label,
                        IsDeleted = yard.IsDeleted
                    };
                }
            }

            if (!string.IsNullOrEmpty(_movementModel.ScaffoldToId))
            {
                var scaffold = BaseDeliveryAndReturnMovementPersistenceLogic.IsLocalOnly
                    ? _data.ScaffoldModels
                        .FirstOrDefault(x => x.Id.Equals(_movementModel.ScaffoldToId))
                    : await _scaffoldDataService.Get(_movementModel.ScaffoldToId);

                if (scaffold != null)
                {
                    selectedScaffold = new DropDownViewModel
                    {
                        Id = scaffold.Id,
                        Label = scaffold.Label,
                        IsDeleted = scaffold.IsDeleted
                    };
                }
            }

            if (!string.IsNullOrEmpty(_movementModel.RequisitionToId))
            {
                var requisition = BaseDeliveryAndReturnMovementPersistenceLogic.IsLocalOnly
                    ? _data.RequisitionModels
                        .FirstOrDefault(x => x.Id.Equals(_movementModel.RequisitionToId))
                    : await _jobsiteManager.GetRequisition(_movementModel.RequisitionToId);

                if (requisition != null)
                {
                    // The requisition carries the movement's destination scaffold and both of its
                    // dates. DateControlViewLogic.SetDateRange uses these to build a
                    // RequisitionModel for the date bounds.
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

            // A movement without a stored date opens on today's date. A stored date must be
            // parseable by DateTime.Parse, or this throws.
            DateTime date = !String.IsNullOrEmpty(_movementModel.Date) ? 
                System.DateTime.Parse(_movementModel.Date) 
                : DateTime.Today;

            // Positional arguments follow the same layout as the base: lists null, all controls
            // visible and enabled, nothing mandatory. The stored comment and ready-to-sync flag
            // are restored, and the invoke source is taken from the base logic.
            return new DeliveryAndReturnMovementPageState(
                await _dataRetention.GetDataRetentionDate(),
                _consts.MovementType.DELIVERY, null, null,
                null,
                selectedYard,
                selectedScaffold,
                selectedRequisition,
                date,
                _movementModel.Comment,
                true, true, true, true, true, true,
                true, true, true,
                false, false, false, false,
                _movementModel.IsReadyToSync, PageMode.None, MovementChangeSource.NotSet, BaseDeliveryAndReturnMovementPersistenceLogic.GetInvokeSource());
        }
    }
}
