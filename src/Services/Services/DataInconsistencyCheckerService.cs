/*
 * Checks whether stored records still point at valid related data, and returns a HarmedResult
 * holding a list of HarmedCode values. The public id-based methods load a lem, work package,
 * movement, article, jobsite-utilized article, inspection task, piecework accessory or request
 * from the repository set. A missing lem, work package, movement or inspection task gives a single
 * not-exist code, while lems, movements and inspections that are not local-only get an empty
 * result. Private model-based overloads do the actual checks: each loads the referenced entities
 * and flags any that are deleted or inactive. The lem check fans out through its team, work
 * packages, worker hours, movements and piecework accessories, and request checks go to a separate
 * checker.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Services
{
    /// <summary>
    /// Holds no state between calls apart from its injected services. Each check builds a fresh
    /// list of codes, and that list is never deduplicated.
    /// </summary>
    public class DataInconsistencyCheckerService : IDataInconsistencyCheckerService
    {
        private readonly IMovementDataService _movementDataService;
        private readonly IArticlesOfMovementDataService _articlesOfMovementDataService;
        private readonly IRepositorySet _repositorySet;
        /// <summary>
        /// Supplies the movement type ids that the movement check compares against MovementTypeId
        /// to choose which endpoints to inspect.
        /// </summary>
        private readonly IConstService _constService;
        private readonly IPieceworkDataService _pieceworkDataService;
        /// <summary>
        /// Performs the request check itself. This class only loads the request and its harm info
        /// and passes them on.
        /// </summary>
        private readonly IRequestDataInconsistencyCheckerService _requestDataInconsistencyCheckerService;
        /// <summary>
        /// Provides the RequestHarmInfoDto that is passed as options to the request checker.
        /// </summary>
        private readonly IQueryDb _queryDb;
        /// <summary>
        /// The public checks and the async private checks call Start and End with their own method
        /// name. Each early return calls End before it returns.
        /// </summary>
        private readonly ILoggerManager _loggerManager;
        private readonly IInspectionService _inspectionService;
        /// <summary>
        /// Queried for the main signature of an inspection task, to detect a task that is signed
        /// but has no scaffold tag.
        /// </summary>
        private readonly IInspectionSignatureStorageService _inspectionSignatureStorageService;

        public DataInconsistencyCheckerService(
            IMovementDataService movementDataService,
            IArticlesOfMovementDataService articlesOfMovementDataService,
            IRepositorySet repositorySet,
            IConstService constService,
            IPieceworkDataService pieceworkDataService,
            IRequestDataInconsistencyCheckerService requestDataInconsistencyCheckerService,
            IQueryDb queryDb,
            ILoggerManager loggerManager,
            IInspectionService inspectionService,
            IInspectionSignatureStorageService inspectionSignatureStorageService)
        {
            _movementDataService = movementDataService;
            _articlesOfMovementDataService = articlesOfMovementDataService;
            _repositorySet = repositorySet;
            _constService = constService;
            _pieceworkDataService = pieceworkDataService;
            _requestDataInconsistencyCheckerService = requestDataInconsistencyCheckerService;
            _queryDb = queryDb;
            _loggerManager = loggerManager;
            _inspectionService = inspectionService;
            _inspectionSignatureStorageService = inspectionSignatureStorageService;
        }

        /// <summary>
        /// There are three outcomes: LemNotExist alone when no lem has this id, an empty result
        /// when the lem is not local-only, and otherwise a full check. Codes are appended in a
        /// fixed order: team, work packages, worker hours of those packages, movements, then
        /// piecework accessories. Duplicates are kept. For example, two work packages that point at
        /// the same deleted project give ProjectNotExist twice.
        /// </summary>
        public async Task<HarmedResult> IsLemHarmed(string id)
        {
            _loggerManager.Start(nameof(IsLemHarmed));

            var harmedCodes = new List<HarmedCode>();
            var localLem = await _repositorySet.LemRepository.GetAsync(id);
            if (localLem == null)
            {
                harmedCodes.Add(HarmedCode.LemNotExist);
                _loggerManager.End(nameof(IsLemHarmed));
                return new HarmedResult(harmedCodes);
            }

            if (!localLem.IsLocalOnly)
            {
                _loggerManager.End(nameof(IsLemHarmed));
                return new HarmedResult(harmedCodes);
            }

            harmedCodes.AddRange(await IsLemHarmed(localLem));

            // Work packages are found by LemId. The same list feeds the work package checks and
            // the worker hours lookup below, so only worker hours of this lem's packages are
            // collected.
            var localWorkPackages = await _repositorySet.WorkPackageRepository.GetAllAsync(x => x.LemId == localLem.Id);
            harmedCodes.AddRange(await AreWorkPackagesHarmed(localWorkPackages));

            var localWorkerHours = new List<WorkerHoursModel>();
            // Runs one repository query per work package. With no work packages the list stays
            // empty and the worker hours check adds nothing.
            foreach (var workPackageModel in localWorkPackages)
            {
                localWorkerHours.AddRange(
                    await _repositorySet.WorkerHoursRepository.GetAllAsync(x => x.WorkPackageId == workPackageModel.Id));
            }

            harmedCodes.AddRange(await AreWorkerHoursHarmed(localWorkerHours));

            // Movements come from the movement data service by lem id. Each one is checked
            // together with its article lines, whatever its own IsLocalOnly flag says.
            var localMovements = await _movementDataService.GetAll(localLem.Id);
            harmedCodes.AddRange(await AreMovementsInLemHarmed(localMovements));
            
            // Piecework details are fetched across the lem, and only the accessory each detail
            // references is checked.
            var pieceworks = await _pieceworkDataService.GetAllPieceworkWorkPackageDetailsFromLem(localLem.Id);
            harmedCodes.AddRange(await ArePieceworkInLemHarmed(pieceworks));

            _loggerManager.End(nameof(IsLemHarmed));

            return new HarmedResult(harmedCodes);
        }

        /// <summary>
        /// Unlike the lem and movement checks, this has no IsLocalOnly test. Any work package that
        /// exists is checked against its references.
        /// </summary>
        public async Task<HarmedResult> IsWorkPackageHarmed(string id)
        {
            _loggerManager.Start(nameof(IsWorkPackageHarmed));

            var harmedCodes = new List<HarmedCode>();
            var workPackage = await _repositorySet.WorkPackageRepository.GetAsync(id);
            if (workPackage == null)
            {
                harmedCodes.Add(HarmedCode.WorkPackageNotExist);
                _loggerManager.End(nameof(IsWorkPackageHarmed));
                return new HarmedResult(harmedCodes);
            }

            harmedCodes.AddRange(await IsWorkPackageHarmed(workPackage));

            _loggerManager.End(nameof(IsWorkPackageHarmed));
            return new HarmedResult(harmedCodes);
        }

        /// <summary>
        /// Has the same three outcomes as the lem check: MovementNotExist when the movement is
        /// missing, empty when it is not local-only, and otherwise the codes from the model
        /// overload.
        /// </summary>
        public async Task<HarmedResult> IsMovementHarmed(string id)
        {
            _loggerManager.Start(nameof(IsMovementHarmed));

            var harmedCodes = new List<HarmedCode>();
            var movementModel = await _repositorySet.MovementsRepository.GetAsync(id);
            if (movementModel == null)
            {
                harmedCodes.Add(HarmedCode.MovementNotExist);
                _loggerManager.End(nameof(IsMovementHarmed));
                return new HarmedResult(harmedCodes);
            }

            if (!movementModel.IsLocalOnly)
            {
                _loggerManager.End(nameof(IsMovementHarmed));
                return new HarmedResult(harmedCodes);
            }

            harmedCodes.AddRange(await IsMovementHarmed(movementModel));

            _loggerManager.End(nameof(IsMovementHarmed));
            return new HarmedResult(harmedCodes);
        }

        /// <summary>
        /// A missing article gives an empty result rather than a not-exist code, because the model
        /// overload ignores null.
        /// </summary>
        public async Task<HarmedResult> IsArticleHarmed(string id)
        {
            _loggerManager.Start(nameof(IsArticleHarmed));

            var harmedCodes = new List<HarmedCode>();
            var localArticle = await _repositorySet.ArticleRepository.GetAsync(id);
            harmedCodes.AddRange(IsArticleHarmed(localArticle));

            _loggerManager.End(nameof(IsArticleHarmed));
            return new HarmedResult(harmedCodes);
        }

        /// <summary>
        /// As with articles, a missing jobsite-utilized article gives an empty result, because the
        /// model overload ignores null.
        /// </summary>
        public async Task<HarmedResult> IsJobsiteUtilizedArticleHarmed(string id)
        {
            _loggerManager.Start(nameof(IsJobsiteUtilizedArticleHarmed));

            var harmedCodes = new List<HarmedCode>();
            var localJobsiteUtilizedArticle = await _repositorySet.JobsiteUtilizedArticleRepository.GetAsync(id);
            harmedCodes.AddRange(IsJobsiteUtilizedArticleHarmed(localJobsiteUtilizedArticle));
            _loggerManager.End(nameof(IsJobsiteUtilizedArticleHarmed));
            return new HarmedResult(harmedCodes);
        }
        /// <summary>
        /// The order of steps decides the outcome. A missing task gives InspectionNotExist. A main
        /// signature without a scaffold tag gives only InspectionIsBroken, and this runs before the
        /// IsLocalOnly test, so it applies to tasks that are not local-only too. A task that is not
        /// local-only then gets an empty result, and a local-only task has its scaffold and
        /// inspector checked.
        /// </summary>
        public async Task<HarmedResult> IsInspectionHarmed(string id)
        {
            _loggerManager.Start(nameof(IsInspectionHarmed));
            var harmedCodes = new List<HarmedCode>();
            var inspectionTask = await _repositorySet.InspectionTaskRepository.GetAsync(id);
            if (inspectionTask == null)
            {
                harmedCodes.Add(HarmedCode.InspectionNotExist);
                _loggerManager.End(nameof(IsInspectionHarmed));
                return new HarmedResult(harmedCodes);
            }
            var isBroke = CheckIfSignatureExistsAndTagIsNotSelected(inspectionTask);
            if (isBroke)
            {
                harmedCodes.Add(HarmedCode.InspectionIsBroken);
                _loggerManager.End(nameof(IsInspectionHarmed));
                return new HarmedResult(harmedCodes);
            }
            
            if (!inspectionTask.IsLocalOnly)
            {
                _loggerManager.End(nameof(IsInspectionHarmed));
                return new HarmedResult(harmedCodes);
            }

            harmedCodes.AddRange(await IsInspectionHarmed(inspectionTask));
            
            // This step runs only for a ready-to-sync task that already has reference codes. If
            // the inspection service returns false, those codes are replaced by a single
            // InspectionIsBroken. Example: a task with ScaffoldNotExist and InspectorNotExist
            // gives [InspectionIsBroken] when the service returns false, and keeps both codes when
            // it returns true.
            if (inspectionTask.IsReadyToSync && harmedCodes.Any())
            {
                var canBeSynced = await _inspectionService.IsReadyToSyncControlEnabled(inspectionTask);
            
                if (!canBeSynced)
                {
                    harmedCodes.Clear();
                    harmedCodes.Add(HarmedCode.InspectionIsBroken);
                    _loggerManager.End(nameof(IsInspectionHarmed));
                    return new HarmedResult(harmedCodes);                    
                }
            }
            
            _loggerManager.End(nameof(IsInspectionHarmed));
            return new HarmedResult(harmedCodes);
        }

        /// <summary>
        /// A missing accessory gives an empty result, because the model overload ignores null.
        /// </summary>
        public async Task<HarmedResult> IsPieceworkAccessoryHarmed(string id)
        {
            _loggerManager.Start(nameof(IsPieceworkAccessoryHarmed));
            var harmedCodes = new List<HarmedCode>();
            var pieceworkAccessory = await _repositorySet.PieceworkAccessoryRepository.GetAsync(id);
            harmedCodes.AddRange(IsPieceworkAccessoryHarmed(pieceworkAccessory));
            _loggerManager.End(nameof(IsPieceworkAccessoryHarmed));
            return new HarmedResult(harmedCodes);
        }

        /// <summary>
        /// Loads the request, fetches its harm info by request id and returns the request checker's
        /// result unchanged. No not-exist code or IsLocalOnly test is applied here.
        /// </summary>
        public async Task<HarmedResult> IsRequestHarmed(string id)
        {
            _loggerManager.Start(nameof(IsRequestHarmed));
            var request = await _repositorySet.RequestRepository.GetAsync(id);
            var options = await _queryDb.GetRequestHarmInfoDto(request.Id);
            var harmedResult = _requestDataInconsistencyCheckerService.IsHarmed(request, options);
            _loggerManager.End(nameof(IsRequestHarmed));
            return harmedResult;
        }


        /// <summary>
        /// Checks only the team. A missing team or one flagged deleted gives TeamNotExist, and the
        /// team's activity flag is not looked at.
        /// </summary>
        private async Task<List<HarmedCode>> IsLemHarmed(LemModel localLem)
        {
            _loggerManager.Start(nameof(IsLemHarmed));

            var harmedCodes = new List<HarmedCode>();
            var localTeam = await _repositorySet.TeamRepository.GetAsync(localLem.TeamId);
            if (localTeam == null || localTeam.IsDeleted)
            {
                harmedCodes.Add(HarmedCode.TeamNotExist);
            }

            _loggerManager.End(nameof(IsLemHarmed));

            return harmedCodes;
        }

        /// <summary>
        /// For each movement, adds WorkPackageNotExist when its work package is flagged deleted,
        /// then appends the movement's own codes. Movements are checked here whatever their
        /// IsLocalOnly flag, unlike the id-based movement check.
        /// </summary>
        private async Task<List<HarmedCode>> AreMovementsInLemHarmed(List<MovementModel> movementList)
        {
            _loggerManager.Start(nameof(AreMovementsInLemHarmed));
            var harmedCodes = new List<HarmedCode>();
            foreach (var movement in movementList)
            {
                var localWorkPackage = await _repositorySet.WorkPackageRepository.GetAsync(movement.WorkPackageId);
                if (localWorkPackage.IsDeleted)
                {
                    harmedCodes.Add(HarmedCode.WorkPackageNotExist);
                }

                harmedCodes.AddRange(await IsMovementHarmed(movement));
            }

            _loggerManager.End(nameof(AreMovementsInLemHarmed));

            return harmedCodes;
        }
        
        /// <summary>
        /// Loads each detail's accessory and applies the accessory rule. Details that share an
        /// accessory id each add their own code, so a single inactive accessory can be reported
        /// several times.
        /// </summary>
        private async Task<List<HarmedCode>> ArePieceworkInLemHarmed(List<PieceworkWorkPackageDetailsModel> pieceworkWorkPackageDetailsModelList)
        {
            _loggerManager.Start(nameof(ArePieceworkInLemHarmed));
            var harmedCodes = new List<HarmedCode>();
            foreach (var pieceworkWorkPackageDetailsModel in pieceworkWorkPackageDetailsModelList)
            {
                var accessoryModel = await _repositorySet.PieceworkAccessoryRepository.GetAsync(pieceworkWorkPackageDetailsModel.PieceworkAccessoryId);
                harmedCodes.AddRange(IsPieceworkAccessoryHarmed(accessoryModel));
            }
            _loggerManager.End(nameof(ArePieceworkInLemHarmed));

            return harmedCodes;
        }

        /// <summary>
        /// Concatenates the codes of each package in input order. An empty sequence gives an empty
        /// list.
        /// </summary>
        private async Task<List<HarmedCode>> AreWorkPackagesHarmed(IEnumerable<WorkPackageModel> workPackageList)
        {
            _loggerManager.Start(nameof(AreWorkPackagesHarmed));

            var harmedCodes = new List<HarmedCode>();
            foreach (var localWorkPackage in workPackageList)
            {
                harmedCodes.AddRange(await IsWorkPackageHarmed(localWorkPackage));
            }

            _loggerManager.End(nameof(AreWorkPackagesHarmed));

            return harmedCodes;
        }

        /// <summary>
        /// Loads all nine references first, then applies a rule to each. Project, area, scaffold
        /// and scaffold status are flagged only when present and deleted, and their inactivity is
        /// ignored. The requisition is flagged when present and deleted or inactive, and cost codes
        /// are flagged under the same condition unless the requisition exempts them.
        /// WorkPackageIsOverwritten reflects a flag on the package itself, not on a reference.
        /// </summary>
        private async Task<List<HarmedCode>> IsWorkPackageHarmed(WorkPackageModel workPackageModel)
        {
            _loggerManager.Start(nameof(IsWorkPackageHarmed));

            var localProject = await _repositorySet.ProjectRepository.GetAsync(workPackageModel.ProjectId);
            var localArea = await _repositorySet.AreaRepository.GetAsync(workPackageModel.AreaId);
            var localScaffold = await _repositorySet.ScaffoldRepository.GetAsync(workPackageModel.ScaffoldId);
            var localWorkType = await _repositorySet.WorkTypeRepository.GetAsync(workPackageModel.WorkTypeId);
            var localCostCode1 = await _repositorySet.CostCode1Repository.GetAsync(workPackageModel.CostCode1Id);
            var localCostCode2 = await _repositorySet.CostCode2Repository.GetAsync(workPackageModel.CostCode2Id);
            var localCostCode3 = await _repositorySet.CostCode3Repository.GetAsync(workPackageModel.CostCode3Id);
            var localScaffoldStatus = await _repositorySet.ScaffoldStatusRepository.GetAsync(workPackageModel.ScaffoldStatusId);
            // The requisition must be loaded before the checks, because the cost code rules
            // compare their ids against its cost code ids.
            var localRequisition = await _repositorySet.RequisitionRepository.GetAsync(workPackageModel.RequisitionId);

            var harmedCodes = new List<HarmedCode>();

            if (localProject is { IsDeleted: true })
            {
                harmedCodes.Add(HarmedCode.ProjectNotExist);
            }

            if (localArea is { IsDeleted: true })
            {
                harmedCodes.Add(HarmedCode.AreaNotExist);
            }

            if (localScaffold is { IsDeleted: true })
            {
                harmedCodes.Add(HarmedCode.ScaffoldNotExist);
            }

            // Unlike the other references, the work type is flagged when it is either inactive or
            // deleted.
            if (!localWorkType.IsActive || localWorkType.IsDeleted)
            {
                harmedCodes.Add(HarmedCode.WorkTypeNotExist);
            }

            // A deleted or inactive cost code is tolerated when the package's requisition carries
            // the same cost code id, compared case-insensitively. Example: cost code 1 with id
            // "AB" is inactive and the requisition's CostCode1Id is "ab", so no code is added.
            // With no requisition, or with CostCode1Id "CD", CostCode1NotExist is added.
            if (localCostCode1 is not null && (localCostCode1.IsDeleted || !localCostCode1.IsActive))
            {
                if (localRequisition == null ||
                    !string.Equals(localRequisition.CostCode1Id, localCostCode1.Id, StringComparison.OrdinalIgnoreCase))
                {
                    harmedCodes.Add(HarmedCode.CostCode1NotExist);
                }
            }

            // Same exemption as cost code 1, matched against the requisition's CostCode2Id.
            if (localCostCode2 is not null && (localCostCode2.IsDeleted || !localCostCode2.IsActive))
            {
                if (localRequisition == null ||
                    !string.Equals(localRequisition.CostCode2Id, localCostCode2.Id, StringComparison.OrdinalIgnoreCase))
                {
                    harmedCodes.Add(HarmedCode.CostCode2NotExist);
                }
            }

            // Same exemption as cost code 1, matched against the requisition's CostCode3Id.
            if (localCostCode3 is not null && (localCostCode3.IsDeleted || !localCostCode3.IsActive))
            {
                if (localRequisition == null ||
                    !string.Equals(localRequisition.CostCode3Id, localCostCode3.Id, StringComparison.OrdinalIgnoreCase))
                {
                    harmedCodes.Add(HarmedCode.CostCode3NotExist);
                }
            }

            if (localScaffoldStatus is not null && localScaffoldStatus.IsDeleted)
            {
                harmedCodes.Add(HarmedCode.ScaffoldStatusNotExist);
            }

            // The exemption above does not look at the requisition's own state. A deleted or
            // inactive requisition whose cost code ids match still suppresses the cost code codes,
            // and it is reported here as RequisitionNotExist.
            if (localRequisition != null && (localRequisition.IsDeleted || !localRequisition.IsActive))
            {
                harmedCodes.Add(HarmedCode.RequisitionNotExist);
            }

            if (workPackageModel.IsOverwritten)
            {
                harmedCodes.Add(HarmedCode.WorkPackageIsOverwritten);
            }

            _loggerManager.End(nameof(IsWorkPackageHarmed));

            return harmedCodes;
        }

        private async Task<List<HarmedCode>> AreWorkerHoursHarmed(IEnumerable<WorkerHoursModel> localWorkerHours)
        {
            _loggerManager.Start(nameof(AreWorkerHoursHarmed));

            var harmedCodes = new List<HarmedCode>();

            foreach (var localWorkerHour in localWorkerHours)
            {
                var localWorker = await _repositorySet.PersonRepository.GetAsync(localWorkerHour.PersonId);

                if (!localWorker.IsActive || localWorker.IsDeleted)
                {
                    harmedCodes.Add(HarmedCode.WorkerNotExist);
                }
            }

            _loggerManager.End(nameof(AreWorkerHoursHarmed));

            return harmedCodes;
        }

        /// <summary>
        /// The movement type decides which endpoints matter. Delivery checks requisition-to,
        /// scaffold-to and yard-from; return checks requisition-from, scaffold-from and yard-to;
        /// transfer checks both yards; inflow checks supplier-from and yard-to; outflow checks
        /// yard-from and supplier-to. A type matching none of these skips the endpoint checks, and
        /// only its article lines are checked. All eight endpoints are loaded before the type is
        /// compared.
        /// </summary>
        private async Task<List<HarmedCode>> IsMovementHarmed(MovementModel movementModel)
        {
            _loggerManager.Start(nameof(IsMovementHarmed));

            var requisitionFromModel = await _repositorySet.RequisitionRepository.GetAsync(movementModel.RequisitionFromId);
            var requisitionToModel = await _repositorySet.RequisitionRepository.GetAsync(movementModel.RequisitionToId);
            var yardFromModel = await _repositorySet.YardRepository.GetAsync(movementModel.YardFromId);
            var yardToModel = await _repositorySet.YardRepository.GetAsync(movementModel.YardToId);
            var scaffoldFromModel = await _repositorySet.ScaffoldRepository.GetAsync(movementModel.ScaffoldFromId);
            var scaffoldToModel = await _repositorySet.ScaffoldRepository.GetAsync(movementModel.ScaffoldToId);
            var supplierFromModel = await _repositorySet.SupplierRepository.GetAsync(movementModel.SupplierFromId);
            var supplierToModel = await _repositorySet.SupplierRepository.GetAsync(movementModel.SupplierToId);

            var harmedResult = new List<HarmedCode>();

            // For a delivery, the requisition and yard are flagged when deleted or inactive, but
            // the scaffold only when deleted. Absent endpoints add nothing.
            if (movementModel.MovementTypeId == _constService.MovementType.DELIVERY)
            {
                if (requisitionToModel is not null)
                {
                    if (requisitionToModel.IsDeleted || !requisitionToModel.IsActive)
                    {
                        harmedResult.Add(HarmedCode.RequisitionNotExist);
                    }
                }

                if (scaffoldToModel is { IsDeleted: true })
                {
                    harmedResult.Add(HarmedCode.ScaffoldNotExist);
                }

                if (yardFromModel is not null)
                {
                    if (yardFromModel.IsDeleted || !yardFromModel.IsActive)
                    {
                        harmedResult.Add(HarmedCode.YardNotExist);
                    }
                }
            }
            else if (movementModel.MovementTypeId == _constService.MovementType.RETURN)
            {
                // On a return, the source requisition is flagged only when deleted, whereas for a
                // delivery inactivity also counts.
                if (requisitionFromModel is { IsDeleted: true })
                {
                    harmedResult.Add(HarmedCode.RequisitionNotExist);
                }

                if (scaffoldFromModel is { IsDeleted: true })
                {
                    harmedResult.Add(HarmedCode.ScaffoldNotExist);
                }

                if (yardToModel is not null)
                {
                    if (yardToModel.IsDeleted || !yardToModel.IsActive)
                    {
                        harmedResult.Add(HarmedCode.YardNotExist);
                    }
                }
            }
            else if (movementModel.MovementTypeId == _constService.MovementType.TRANSFER)
            {
                // A transfer can add YardNotExist twice, once for each side.
                if (yardFromModel is not null)
                {
                    if (yardFromModel.IsDeleted || !yardFromModel.IsActive)
                    {
                        harmedResult.Add(HarmedCode.YardNotExist);
                    }
                }

                if (yardToModel is not null)
                {
                    if (yardToModel.IsDeleted || !yardToModel.IsActive)
                    {
                        harmedResult.Add(HarmedCode.YardNotExist);
                    }
                }
            }
            else if (movementModel.MovementTypeId == _constService.MovementType.INFLOW)
            {
                // Suppliers follow the same rule as yards: they are flagged when present and
                // deleted or inactive.
                if (supplierFromModel is not null)
                {
                    if (supplierFromModel.IsDeleted || !supplierFromModel.IsActive)
                    {
                        harmedResult.Add(HarmedCode.SupplierNotExist);
                    }
                }

                if (yardToModel is not null)
                {
                    if (yardToModel.IsDeleted || !yardToModel.IsActive)
                    {
                        harmedResult.Add(HarmedCode.YardNotExist);
                    }
                }
            }
            else if (movementModel.MovementTypeId == _constService.MovementType.OUTFLOW)
            {
                if (yardFromModel is not null)
                {
                    if (yardFromModel.IsDeleted || !yardFromModel.IsActive)
                    {
                        harmedResult.Add(HarmedCode.YardNotExist);
                    }
                }

                if (supplierToModel is not null)
                {
                    if (supplierToModel.IsDeleted || !supplierToModel.IsActive)
                    {
                        harmedResult.Add(HarmedCode.SupplierNotExist);
                    }
                }
            }

            // Each article line is checked through either the article catalog or a
            // jobsite-utilized article. Only inflow lines with no jobsite-utilized article id use
            // the catalog article. Every other line, including an inflow line that has such an id,
            // is checked through its jobsite-utilized article. Both paths report ArticleNotExist.
            var articlesOfMovementModel = await _articlesOfMovementDataService.GetAll(movementModel.Id);
            foreach (var articlesOfMovementModels in articlesOfMovementModel)
            {
                if (movementModel.MovementTypeId == _constService.MovementType.INFLOW)
                {
                    if (string.IsNullOrEmpty(articlesOfMovementModels.JobsiteUtilizedArticleId))
                    {
                        var localArticle = await _repositorySet.ArticleRepository.GetAsync(articlesOfMovementModels.ArticleId);
                        harmedResult.AddRange(IsArticleHarmed(localArticle));
                        // Skips the jobsite-utilized lookup, because this line has no id for it.
                        continue;
                    }
                }

                var localJobsiteUtilizedArticle = await _repositorySet.JobsiteUtilizedArticleRepository.GetAsync(articlesOfMovementModels.JobsiteUtilizedArticleId);
                harmedResult.AddRange(IsJobsiteUtilizedArticleHarmed(localJobsiteUtilizedArticle));
            }

            _loggerManager.End(nameof(IsMovementHarmed));

            return harmedResult;
        }

        /// <summary>
        /// Flags the scaffold only when deleted. Flags the inspector when present and deleted,
        /// inactive or no longer marked as an inspector. A missing scaffold or inspector adds
        /// nothing.
        /// </summary>
        private async Task<List<HarmedCode>> IsInspectionHarmed(InspectionTaskModel inspectionTaskModel)
        {
            _loggerManager.Start(nameof(IsInspectionHarmed));

            var localScaffold = await _repositorySet.ScaffoldRepository.GetAsync(inspectionTaskModel.ScaffoldId);
            var localInspector = await _repositorySet.PersonRepository.GetAsync(inspectionTaskModel.InspectorId);

            var harmedResult = new List<HarmedCode>();

            if (localScaffold is { IsDeleted: true })
            {
                harmedResult.Add(HarmedCode.ScaffoldNotExist);
            }

            if (localInspector is not null)
            {
                if (localInspector.IsDeleted || !localInspector.IsInspector || !localInspector.IsActive)
                {
                    harmedResult.Add(HarmedCode.InspectorNotExist);
                }
            }
            _loggerManager.End(nameof(IsInspectionHarmed));
            return harmedResult;
        }

        /// <summary>
        /// Ignores null: a missing article gives no code, and a present one is flagged when deleted
        /// or inactive.
        /// </summary>
        private List<HarmedCode> IsArticleHarmed(ArticleModel articleModel)
        {
            var harmedResult = new List<HarmedCode>();

            if (articleModel != null)
            {
                if (articleModel.IsDeleted || !articleModel.IsActive)
                {
                    harmedResult.Add(HarmedCode.ArticleNotExist);
                }
            }

            return harmedResult;
        }

        /// <summary>
        /// Follows the same rule as the article check and reports the same ArticleNotExist code, so
        /// the code alone does not tell which kind of article failed.
        /// </summary>
        private List<HarmedCode> IsJobsiteUtilizedArticleHarmed(JobsiteUtilizedArticleModel jobsiteUtilizedArticleModel)
        {
            var harmedResult = new List<HarmedCode>();

            if (jobsiteUtilizedArticleModel != null)
            {
                if (jobsiteUtilizedArticleModel.IsDeleted || !jobsiteUtilizedArticleModel.IsActive)
                {
                    harmedResult.Add(HarmedCode.ArticleNotExist);
                }
            }

            return harmedResult;
        }
        
         /// <summary>
         /// Applies the same null-ignoring, deleted-or-inactive rule and reports
         /// PieceworkAccessoryNotExist.
         /// </summary>
         private List<HarmedCode> IsPieceworkAccessoryHarmed(PieceworkAccessoryModel accessoryModel)
        {
            var harmedResult = new List<HarmedCode>();

            if (accessoryModel != null)
            {
                if (accessoryModel.IsDeleted || !accessoryModel.IsActive)
                {
                    harmedResult.Add(HarmedCode.PieceworkAccessoryNotExist);
                }
            }

            return harmedResult;
        }

        /// <summary>
        /// Returns true when a main signature is stored for the task but the task has no scaffold
        /// tag. A task without a main signature is never marked broken by this rule, whatever its
        /// tag. The signature lookup is synchronous and uses only the task id.
        /// </summary>
        private bool CheckIfSignatureExistsAndTagIsNotSelected(InspectionTaskModel inspectionTaskModel)
        {
            var signatureInfo = _inspectionSignatureStorageService.GetSignatureInfo(
                inspectionTaskModel.Id,
                InspectionSignatureType.Main);
            var isMainSignatureExists = signatureInfo is not null;
            return isMainSignatureExists && inspectionTaskModel.ScaffoldTag is null;
        }
    }
}
