/*
 * Builds the outflow movement page's starting state and writes the page state back into the
 * movement record. GetInitialPageState picks one of two paths from the base class's IsNew: a fresh
 * state dated from the LEM record or today, or one rebuilt from the stored movement with its yard
 * and supplier looked up locally or through the jobsite manager. Save first copies shared fields
 * with FillMovementModel, then sets the outflow-specific ones and persists the same base
 * MovementModel instance. IsReadyToSyncControlEnabled combines page mode, article assignment and
 * metadata checks.
 */
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow;

namespace ZalreTia.ViewModel.Movement.OutflowMovementPage.Logic
{
    public class OutflowMovementPersistenceLogic : CommonMovementPersistenceLogic, IOutflowMovementPersistenceLogic
    {
        private readonly IMovementDataService _movementDataService;
        private readonly IConstService _consts;
        private readonly IAppDataContainer _data;
        private readonly IJobsiteManager _jobsiteManager;
        private readonly IAppSettingsHelper _appSettingsHelper;
        private readonly IDataRetentionHelper _dataRetention;

        /// <summary>
        /// LEM record whose Date seeds a new movement's date when a work package is present.
        /// </summary>
        private LemModel _lemModel;

        /// <summary>
        /// Work package this movement belongs to, if any; its Id is stored on the movement, and its
        /// presence switches GetNewInitialPageState to the work package path.
        /// </summary>
        private WorkPackageModel _workPackageModel;

        public OutflowMovementPersistenceLogic(IMovementDataService movementDataService, IConstService consts, IAppDataContainer data, IJobsiteManager jobsiteManager, IAppSettingsHelper appSettingsHelper, IWorkPackageManager workPackageManager, ILemManager lemManager, IArticlesOfMovementDataService articlesOfMovementDataService, IDataRetentionHelper dataRetention) : base(movementDataService, workPackageManager, data, lemManager, articlesOfMovementDataService)
        {
            _movementDataService = movementDataService;
            _consts = consts;
            _data = data;
            _jobsiteManager = jobsiteManager;
            _appSettingsHelper = appSettingsHelper;
            _dataRetention = dataRetention;
        }

        /// <summary>
        /// Private alias for the base class's MovementModel, so reads and writes here touch the
        /// same instance the base class works with.
        /// </summary>
        private MovementModel _movementModel => MovementModel;

        /// <summary>
        /// FillMovementModel runs first and the outflow-specific assignments after it, so the
        /// movement type and the yard and supplier ids from the current selections are set before
        /// the record is saved.
        /// </summary>
        public async Task Save(OutflowMovementPageState pageState)
        {
            FillMovementModel(pageState);

            _movementModel.MovementTypeId = _consts.MovementType.OUTFLOW;
            _movementModel.YardFromId = pageState.SelectedYardFrom?.Id;
            _movementModel.SupplierToId = pageState.SelectedSupplierTo?.Id;
            _movementModel.DeliveryNumber = pageState.DeliveryNumber;
            _movementModel.PONumber = pageState.PONumber;

            await _movementDataService.Save(_movementModel);
        }

        public async Task<OutflowMovementPageState> GetInitialPageState()
        {
            if (IsNew)
            {
                var movementType = _consts.MovementType.OUTFLOW;
                var dateRetentionDate = await _dataRetention.GetDataRetentionDate();
                var pageState = GetNewInitialPageState(movementType, dateRetentionDate);

                return pageState;
            }
            else
            {
                return await GetNotNewInitialPageState();
            }
        }

        public OutflowMovementPageState GetNewInitialPageState(string movementType, DateTime dateRetentionDate)
        {
            // Scaffold and requisition ids on the work package must match loaded models, since
            // First throws InvalidOperationException when nothing matches.
            if (_workPackageModel != null)
            {
                DropDownViewModel scaffold = null;

                if (!string.IsNullOrEmpty(_workPackageModel.ScaffoldId))
                {
                    var scaffoldModel = _data.ScaffoldModels.First(x => x.Id == _workPackageModel.ScaffoldId);

                    scaffold = new DropDownViewModel { Id = scaffoldModel.Id, Label = scaffoldModel.Label, IsDeleted = scaffoldModel.IsDeleted };
                }

                if (!string.IsNullOrEmpty(_workPackageModel.RequisitionId))
                {
                    var requisitionModel = _data.RequisitionModels.First(x => x.Id == _workPackageModel.RequisitionId);

                    var selectedRequisition = new RequisitionViewModel
                    {
                        Id = requisitionModel.Id,
                        Label = requisitionModel.Label,
                        IsDeleted = requisitionModel.IsDeleted,
                        Scaffold = scaffold,
                    };
                }

                // DateTime.Parse uses the current culture and throws FormatException if the LEM
                // date string cannot be read.
                var date = DateTime.Parse(_lemModel.Date);

                // Unlike the branch without a work package, this state records the invoke source,
                // which OutflowDateControlViewLogic checks to keep the date locked.
                return new OutflowMovementPageState(dateRetentionDate, movementType: movementType, selectedYardFrom: null, selectedSupplierTo: null, date: date, comment: null, commentIsEnabled: true, deliveryNumber: null, pONumber: null, dateIsEnabled: true, pageMode: PageMode.None, invokeSource: GetInvokeSource());
            }
            else
            {
                // Without a work package the date defaults to today and no invoke source is
                // passed.
                return new OutflowMovementPageState(dateRetentionDate, movementType: movementType, selectedYardFrom: null, selectedSupplierTo: null, date: DateTime.Today, comment: null, commentIsEnabled: true, deliveryNumber: null, pONumber: null, dateIsEnabled: true, pageMode: PageMode.None);
            }
        }

        public void FillMovementModel(OutflowMovementPageState pageState)
        {
            // The date is stored through ToSqLiteDateFormat; GetNotNewInitialPageState parses this
            // string back with DateTime.Parse.
            MovementModel.Date = pageState.Date.ToSqLiteDateFormat();
            MovementModel.Comment = pageState.Comment;
            MovementModel.DeliveryNumber = pageState.DeliveryNumber;
            MovementModel.PONumber = pageState.PONumber;
            // A null work package leaves WorkPackageId null.
            MovementModel.WorkPackageId = _workPackageModel?.Id;
            MovementModel.IsReadyToSync = pageState.IsReadyToSync;
        }

        public bool IsReadyToSyncControlEnabled(OutflowMovementPageState pageState)
        {
            // Ready to sync can be toggled only in Edit mode, when IsAnyArticleAssign holds and
            // the yard and supplier selections pass validation.
            return pageState.PageMode == PageMode.Edit && IsAnyArticleAssign && AreMovementMetadataValid(pageState);
        }

        private async Task<OutflowMovementPageState> GetNotNewInitialPageState()
        {
            DropDownViewModel? selectedYardFrom = null;
            DropDownViewModel? selectedSupplierTo = null;

            if (!string.IsNullOrEmpty(_movementModel.YardFromId))
            {
                // Local-only movements resolve the yard from the loaded data, others ask the
                // jobsite manager; an id with no match leaves the selection null rather than
                // failing.
                var yard = IsLocalOnly ? _data.YardModels.FirstOrDefault(x => x.Id.Equals(_movementModel.YardFromId)) : await _jobsiteManager.GetYard(_movementModel.YardFromId);

                if (yard != null)
                {
                    selectedYardFrom = new DropDownViewModel { Id = yard.Id, Label = yard.Label, IsDeleted = yard.IsDeleted };
                }
            }

            if (!string.IsNullOrEmpty(_movementModel.SupplierToId))
            {
                var supplier = IsLocalOnly ? _data.SupplierModels.FirstOrDefault(x => x.Id.Equals(_movementModel.SupplierToId)) : await _jobsiteManager.GetSupplier(_movementModel.SupplierToId);

                if (supplier != null)
                {
                    selectedSupplierTo = new DropDownViewModel { Id = supplier.Id, Label = supplier.Label, IsDeleted = supplier.IsDeleted };
                }
            }

            // An empty stored date falls back to today; a non-empty one must parse, or
            // DateTime.Parse throws.
            DateTime date = !string.IsNullOrEmpty(_movementModel.Date) ? DateTime.Parse(_movementModel.Date) : DateTime.Today;

            // Existing movements keep their stored ready-to-sync flag and open in PageMode.None,
            // like new ones.
            var pageState = new OutflowMovementPageState(
                    minRetentionDate: await _dataRetention.GetDataRetentionDate(),
                    movementType: _consts.MovementType.OUTFLOW,
                    selectedYardFrom: selectedYardFrom,
                    selectedSupplierTo: selectedSupplierTo,
                    date: date,
                    comment: _movementModel.Comment,
                    commentIsEnabled: true,
                    deliveryNumber: _movementModel.DeliveryNumber,
                    pONumber: _movementModel.PONumber,
                    dateIsEnabled: true,
                    pageMode: PageMode.None,
                    isReadyToSync: _movementModel.IsReadyToSync,
                    invokeSource: GetInvokeSource());

            return pageState;
        }

        /// <summary>
        /// A mandatory selector left empty fails validation; for example, YardFromIsMandatory true
        /// with no SelectedYardFrom returns false even if a supplier is chosen.
        /// </summary>
        private bool AreMovementMetadataValid(OutflowMovementPageState pageState)
        {
            if (pageState.YardFromIsMandatory && pageState.SelectedYardFrom == null)
            {
                return false;
            }

            if (pageState.SupplierToIsMandatory && pageState.SelectedSupplierTo == null)
            {
                return false;
            }

            return true;
        }
    }
}
