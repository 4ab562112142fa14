/*
 * Builds the inflow page's starting state and writes the page back as a movement record.
 * GetInitialPageState picks one of two paths. A new movement gets default values and a date from
 * the work package's LEM model or today. An existing movement is rebuilt from the inherited
 * MovementModel, resolving supplier and yard ids to dropdown items. Save copies the page fields
 * into that same MovementModel through FillMovementModel, adds the inflow type, supplier and yard
 * ids, and hands it to the movement data service. IsReadyToSyncControlEnabled combines the page
 * mode, inherited article state and the mandatory supplier and yard checks.
 */
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow;
using System;
using System.Linq;
using System.Threading.Tasks;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.ViewModel.Movement.InflowMovementPage.Logic
{
    /// <summary>
    /// Movement state such as MovementModel, IsNew, IsLocalOnly, IsAnyArticleAssign and
    /// GetInvokeSource is inherited from CommonMovementPersistenceLogic, which receives the data
    /// service, managers and data container passed to the base constructor.
    /// </summary>
    public class InflowMovementPersistenceLogic : CommonMovementPersistenceLogic, IInflowMovementPersistenceLogic
    {
        private readonly IMovementDataService _movementDataService;
        private readonly IConstService _consts;
        private readonly IAppDataContainer _data;
        private readonly IJobsiteManager _jobsiteManager;
        private readonly IAppSettingsHelper _appSettingsHelper;
        private readonly IDataRetentionHelper _dataRetention;
        /// <summary>
        /// Both fields are read to build a new page state: the work package decides which branch is
        /// taken, and the LEM model supplies that branch's date.
        /// </summary>
        private LemModel _lemModel;
        private WorkPackageModel _workPackageModel;

        public InflowMovementPersistenceLogic(IMovementDataService movementDataService,
                                              IConstService consts,
                                              IAppDataContainer data,
                                              IJobsiteManager jobsiteManager,
                                              IAppSettingsHelper appSettingsHelper,
                                              IWorkPackageManager workPackageManager,
                                              ILemManager lemManager,
                                              IArticlesOfMovementDataService articlesOfMovementDataService,
                                              IDataRetentionHelper dataRetention)
               : base(movementDataService, workPackageManager, data, lemManager, articlesOfMovementDataService)
        {
            _movementDataService = movementDataService;
            _consts = consts;
            _data = data;
            _jobsiteManager = jobsiteManager;
            _appSettingsHelper = appSettingsHelper;
            _dataRetention = dataRetention;
        }

        /// <summary>
        /// Alias that reads the inherited MovementModel on every access, so it always refers to
        /// whatever model the base class currently holds.
        /// </summary>
        private MovementModel _movementModel { get => MovementModel; }

        /// <summary>
        /// Order matters: FillMovementModel sets the shared fields first, then the inflow-specific
        /// type, supplier and yard are written before the whole model is persisted.
        /// </summary>
        public async Task Save(InflowMovementPageState pageState)
        {
            FillMovementModel(pageState);

            _movementModel.MovementTypeId = _consts.MovementType.INFLOW;

            // The null-conditional turns an empty selection into a null id, so clearing the
            // dropdown also clears the stored supplier; the same applies to the yard below.
            _movementModel.SupplierFromId = pageState.SelectedSupplierFrom?.Id;

            _movementModel.YardToId = pageState.SelectedYardTo?.Id;

            await _movementDataService.Save(_movementModel);
        }

        public async Task<InflowMovementPageState> GetInitialPageState()
        {
            // IsNew comes from the base class; only the new path needs the retention date up
            // front, while the existing path fetches it itself when building the state.
            if (IsNew)
            {
                string movementType = _consts.MovementType.INFLOW;

                DateTime dateRetentionDate = await _dataRetention.GetDataRetentionDate();

                return GetNewInitialPageState(movementType, dateRetentionDate);
            }
            else
            {
                return await GetNotNewInitialPageState();
            }
        }

        /// <summary>
        /// Both branches pass the same positional argument layout; they differ only in the date and
        /// invoke source. When a work package is present, the date comes from the LEM model and the
        /// invoke source from GetInvokeSource. Otherwise the date is today and the invoke source is
        /// NotSet. Supplier, yard, comment, delivery and PO number start null, and ready-to-sync
        /// starts false.
        /// </summary>
        public InflowMovementPageState GetNewInitialPageState(string movementType, DateTime dateRetentionDate)
        {
            if (_workPackageModel != null)
            {
                DropDownViewModel scaffoldViewModel = null;
                RequisitionViewModel requisitionViewModel = null;
                // First throws InvalidOperationException if no scaffold in the data container has
                // the work package's scaffold id; the requisition lookup below behaves the same
                // way.
                if (!string.IsNullOrEmpty(_workPackageModel.ScaffoldId))
                {
                    var scaffoldModel = _data.ScaffoldModels.First(x => x.Id == _workPackageModel.ScaffoldId);
                    scaffoldViewModel = new DropDownViewModel()
                    {
                        Id = scaffoldModel.Id,
                        Label = scaffoldModel.Label,
                        IsDeleted = scaffoldModel.IsDeleted
                    };
                }

                if (!string.IsNullOrEmpty(_workPackageModel.RequisitionId))
                {
                    var requisitionModel = _data.RequisitionModels.First(x => x.Id == _workPackageModel.RequisitionId);

                    // The requisition item carries the scaffold item built above, which stays null
                    // when the work package has no scaffold id.
                    requisitionViewModel = new()
                    {
                        Id = requisitionModel.Id,
                        Label = requisitionModel.Label,
                        IsDeleted = requisitionModel.IsDeleted,
                        Scaffold = scaffoldViewModel
                    };

                }

                // DateTime.Parse throws FormatException if the LEM date string cannot be parsed.
                DateTime date = DateTime.Parse(_lemModel.Date);

                return new InflowMovementPageState(dateRetentionDate,
                                                   movementType,
                                                   null,
                                                   null,
                                                   null,
                                                   null,
                                                   date,
                                                   null,
                                                   true,
                                                   true,
                                                   null,
                                                   null,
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
                                                   PageMode.None,
                                                   MovementChangeSource.NotSet,
                                                   GetInvokeSource());
            }

            return new InflowMovementPageState(dateRetentionDate,
                                               movementType,
                                               null,
                                               null,
                                               null,
                                               null,
                                               System.DateTime.Today,
                                               null,
                                               true,
                                               true,
                                               null,
                                               null,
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
                                               PageMode.None,
                                               MovementChangeSource.NotSet,
                                               MovementInvokeSource.NotSet);
        }

        /// <summary>
        /// Copies the page fields into the inherited MovementModel without saving it. The date is
        /// converted to the SQLite text format, and the ready-to-sync flag is copied straight from
        /// the page.
        /// </summary>
        public void FillMovementModel(InflowMovementPageState pageState)
        {
            MovementModel.Date = pageState.Date.ToSqLiteDateFormat();
            MovementModel.Comment = pageState.Comment;
            MovementModel.DeliveryNumber = pageState.DeliveryNumber;
            MovementModel.PONumber = pageState.PONumber;

            // Not a mandatory control, so allow "clear/delete" control by checking for null
            MovementModel.WorkPackageId = _workPackageModel?.Id;

            MovementModel.IsReadyToSync = pageState.IsReadyToSync;
        }

        /// <summary>
        /// All three conditions must hold. For example, a movement in Edit mode with an article
        /// assigned still gets false when the supplier is mandatory but unselected.
        /// </summary>
        public bool IsReadyToSyncControlEnabled(InflowMovementPageState pageState)
        {
            return pageState.PageMode == PageMode.Edit
                   && IsAnyArticleAssign
                   && AreMovementMetadataValid(pageState);
        }

        /// <summary>
        /// Rebuilds the page from a stored movement. Each id is resolved only when non-empty, so a
        /// missing id, or one that no longer resolves, leaves its selection null.
        /// </summary>
        private async Task<InflowMovementPageState> GetNotNewInitialPageState()
        {
            DropDownViewModel selectedSupplierFrom = null;
            DropDownViewModel selectedYardTo = null;

            if (!string.IsNullOrEmpty(_movementModel.SupplierFromId))
            {
                SupplierModel from;

                // Local-only movements resolve the supplier from the in-memory container, while
                // others ask the jobsite manager; the yard lookup below follows the same split.
                if (IsLocalOnly)
                {
                    from = _data.SupplierModels.FirstOrDefault(x => x.Id.Equals(_movementModel.SupplierFromId));
                }
                else
                {
                    from = await _jobsiteManager.GetSupplier(_movementModel.SupplierFromId);
                }

                if (from != null)
                {
                    selectedSupplierFrom = new DropDownViewModel()
                    {
                        Id = from.Id,
                        Label = from.Label,
                        IsDeleted = from.IsDeleted
                    };
                }
            }

            if (!string.IsNullOrEmpty(_movementModel.YardToId))
            {
                YardModel to;

                if (IsLocalOnly)
                {
                    to = _data.YardModels.FirstOrDefault(x => x.Id.Equals(_movementModel.YardToId));
                }
                else
                {
                    to = await _jobsiteManager.GetYard(_movementModel.YardToId);
                }

                if (to != null)
                {
                    selectedYardTo = new DropDownViewModel()
                    {
                        Id = to.Id,
                        Label = to.Label,
                        IsDeleted = to.IsDeleted
                    };
                }
            }

            // An empty stored date falls back to today instead of being parsed.
            DateTime date = !string.IsNullOrEmpty(_movementModel.Date) ? DateTime.Parse(_movementModel.Date) : DateTime.Today;

            // Same argument layout as a new state, but the supplier, yard, comment, delivery
            // number, PO number and ready-to-sync slots are filled from the stored movement.
            return new InflowMovementPageState(await _dataRetention.GetDataRetentionDate(),
                                               _consts.MovementType.INFLOW,
                                               null,
                                               null,
                                               selectedSupplierFrom,
                                               selectedYardTo,
                                               date,
                                               _movementModel.Comment,
                                               true,
                                               true,
                                               _movementModel.DeliveryNumber,
                                               _movementModel.PONumber,
                                               true,
                                               true,
                                               true,
                                               true,
                                               true,
                                               true,
                                               false,
                                               false,
                                               false,
                                               _movementModel.IsReadyToSync,
                                               PageMode.None,
                                               MovementChangeSource.NotSet,
                                               GetInvokeSource());
        }

        /// <summary>
        /// A selection is required only when its mandatory flag in the page state is set; with both
        /// flags false, the metadata is valid even if nothing is selected.
        /// </summary>
        private bool AreMovementMetadataValid(InflowMovementPageState pageState)
        {
            if (pageState.SupplierFromIsMandatory && pageState.SelectedSupplierFrom == null)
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
}
