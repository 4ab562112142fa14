/*
 * Loads the current LEM and work package, turns the stored work package into page state for
 * editing, and writes edited page state back. Init must be awaited first: it caches the LEM and
 * the work package, or a fresh model when none exists, which sets IsNew, and both Save and
 * GetInitialPageState work on those cached fields. When the LEM is local-only, each referenced
 * entity is looked up in the in-memory app data collections; otherwise it is fetched through the
 * jobsite manager, scaffold data service or work package manager. Save copies the selected ids
 * from page state onto the cached model and passes it to the work package manager.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic
{
    public class WorkPackagePersistenceLogic : IWorkPackagePersistenceLogic
    {
        private readonly IJobsiteManager _jobsiteManager;
        private readonly ILemManager _lemManager;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly ZalreTia.Interfaces.Data.IAppDataContainer _data;
        private readonly IWorkPackageViewLogicHelper _helper;
        private readonly IScaffoldDataService _scaffoldDataService;
        private readonly IAppSettingsHelper _appSettingsHelper;
        private readonly IDataRetentionHelper _dataRetention;
        /// <summary>
        /// Set by Init and changed in place by Save, so repeated Save calls keep updating the same
        /// instance.
        /// </summary>
        private WorkPackageModel _workPackageModel;
        /// <summary>
        /// Cached by Init; IsLocalOnly and Save read it, so calling them before Init has completed
        /// dereferences null.
        /// </summary>
        private LemModel _lem;

        public WorkPackagePersistenceLogic(ILemManager lemManager, IWorkPackageManager workPackageManager,
            ZalreTia.Interfaces.Data.IAppDataContainer data, IJobsiteManager jobsiteManager,
            IWorkPackageViewLogicHelper helper, IScaffoldDataService scaffoldDataService,
            IAppSettingsHelper appSettingsHelper, IDataRetentionHelper dataRetention)
        {
            _lemManager = lemManager;
            _workPackageManager = workPackageManager;
            _data = data;
            _jobsiteManager = jobsiteManager;
            _helper = helper;
            _scaffoldDataService = scaffoldDataService;
            _appSettingsHelper = appSettingsHelper;
            _dataRetention = dataRetention;
        }

        public async Task Init()
        {
            _lem = await _lemManager.GetCurrent();
            var workPackageModel = await _workPackageManager.GetCurrent();
            // IsNew has to be worked out before the null-coalescing line below swaps the missing
            // model for a new one, or it would always be false.
            IsNew = (workPackageModel == null);
            _workPackageModel = workPackageModel ?? new WorkPackageModel();
        }

        /// <summary>
        /// True only when no current work package existed at the time Init ran.
        /// </summary>
        public bool IsNew { get; private set; }

        /// <summary>
        /// Chooses, for every lookup in GetInitialPageState, between the local app data collections
        /// and the remote managers.
        /// </summary>
        public bool IsLocalOnly => _lem.IsLocalOnly;

        /// <summary>
        /// Each selected reference is stored as its Id, or as null when nothing is selected in the
        /// page state.
        /// </summary>
        public async Task Save(WorkPackagePageState pageState, ScaffoldModel scaffoldModelFromState,
            bool addWorkersAutomatically)
        {
            _workPackageModel.AreaId = pageState.Area?.Id;
            _workPackageModel.Comments = pageState.WorkDescription;
            _workPackageModel.WorkTypeId = pageState.WorkType?.Id;

            _workPackageModel.CostCode1Id = pageState.CostCode1?.Id;
            _workPackageModel.CostCode2Id = pageState.CostCode2?.Id;
            _workPackageModel.CostCode3Id = pageState.CostCode3?.Id;
            _workPackageModel.ScaffoldId = scaffoldModelFromState?.Id;
            _workPackageModel.AreaId = pageState.Area?.Id;
            _workPackageModel.ProjectId = pageState.Project?.Id;
            // The package is always tied to the LEM cached by Init, whatever the page state holds.
            _workPackageModel.LemId = _lem.Id;
            _workPackageModel.RequisitionId = pageState.Requisition?.Id;
            _workPackageModel.ScaffoldStatusId = pageState.ScaffoldStatus?.Id;
            // A completion of 0 is stored as null, so 0 becomes null while 40 stays 40; reading
            // the state back then gives null, not 0.
            _workPackageModel.Completion = pageState.Completion == 0 ? null : pageState.Completion;

            // Workers are only added automatically for a new package: with addWorkersAutomatically
            // true but IsNew false, the manager receives false.
            await _workPackageManager.Save(_workPackageModel, scaffoldModelFromState, IsNew && addWorkersAutomatically);
        }

        /// <summary>
        /// Builds the page state used to fill the page; a new package gets only the LEM date and
        /// the minimum retention date, and an existing one also gets its references resolved.
        /// </summary>
        public async Task<WorkPackagePageState> GetInitialPageState()
        {
            // The LEM is fetched again here instead of using the one cached by Init; only its Date
            // is used.
            var currentLem = await _lemManager.GetCurrent();

            if (IsNew)
            {
                return new WorkPackagePageState
                {
                    LemDate = currentLem.Date,
                    MinRetentionDate = await _dataRetention.GetDataRetentionDate(),
                };
            }

            // For an existing package, each non-empty id is resolved to a view model; when the
            // entity cannot be found, the matching page state property stays null.
            var pageState = new WorkPackagePageState();

            // A null or empty id skips the lookup altogether, so the page shows nothing selected.
            if (!string.IsNullOrEmpty(_workPackageModel.ProjectId))
            {
                var project = IsLocalOnly
                    ? _data.ProjectModels.FirstOrDefault(x => x.Id.Equals(_workPackageModel.ProjectId))
                    : await _jobsiteManager.GetProject(_workPackageModel.ProjectId);

                if (project != null)
                {
                    pageState.Project = new ViewModel.Common.PairViewModel
                        { Id = project.Id, Label = project.Label, IsDeleted = project.IsDeleted };
                }
            }

            if (!string.IsNullOrEmpty(_workPackageModel.AreaId))
            {
                var area = IsLocalOnly
                    ? _data.AreaModels.FirstOrDefault(x => x.Id.Equals(_workPackageModel.AreaId))
                    : await _jobsiteManager.GetArea(_workPackageModel.AreaId);

                if (area != null)
                {
                    pageState.Area = new AreaViewModel
                        { Id = area.Id, Label = area.Label, IsDeleted = area.IsDeleted, ProjectId = area.ProjectId };
                }
            }

            if (!string.IsNullOrEmpty(_workPackageModel.ScaffoldStatusId))
            {

                var scaffoldStatus = IsLocalOnly
                    ? _data.ScaffoldStatusModels.FirstOrDefault(x => x.Id.Equals(_workPackageModel.ScaffoldStatusId))
                    : await _scaffoldDataService.GetScaffoldStatus(_workPackageModel.ScaffoldStatusId);

                if (scaffoldStatus != null)
                {
                    pageState.ScaffoldStatus = new ScaffoldStatusViewModel
                    {
                        Id = scaffoldStatus.Id,
                        Label = scaffoldStatus.Label,
                        IsDeleted = scaffoldStatus.IsDeleted,
                        ShowCompletionSlider = scaffoldStatus.ShowCompletionSlider
                    };
                }
            }

            // The helper builds the scaffold view model, which the requisition below also reuses.
            if (!string.IsNullOrEmpty(_workPackageModel.ScaffoldId))
            {
                var scaffold = IsLocalOnly
                    ? _data.ScaffoldModels.FirstOrDefault(x => x.Id.Equals(_workPackageModel.ScaffoldId))
                    : await _scaffoldDataService.Get(_workPackageModel.ScaffoldId);
                if (scaffold != null)
                {
                    pageState.SelectedScaffold = _helper.CreateScaffoldViewModel(scaffold);
                }
            }

            if (!string.IsNullOrEmpty(_workPackageModel.WorkTypeId))
            {

                var worktypeModel = IsLocalOnly
                    ? _data.WorkTypeModels.FirstOrDefault(x => x.Id.Equals(_workPackageModel.WorkTypeId))
                    : await _workPackageManager.GetWorkType(_workPackageModel.WorkTypeId);

                if (worktypeModel != null)
                {
                    pageState.WorkType = new ViewModel.Common.PairViewModel
                        { Id = worktypeModel.Id, Label = worktypeModel.Label, IsDeleted = worktypeModel.IsDeleted };
                }
            }

            // This block must stay after the scaffold status and scaffold blocks, because the
            // requisition view model copies pageState.ScaffoldStatus and SelectedScaffold; moved
            // earlier, both would be null.
            if (!string.IsNullOrEmpty(_workPackageModel.RequisitionId))
            {
                var requisitionModel = IsLocalOnly
                    ? _data.RequisitionModels.FirstOrDefault(x => x.Id.Equals(_workPackageModel.RequisitionId))
                    : await _jobsiteManager.GetRequisition(_workPackageModel.RequisitionId);

                if (requisitionModel != null)
                {
                    pageState.Requisition = new RequisitionViewModel
                    {
                        Id = requisitionModel.Id, Label = requisitionModel.Label,
                        ScaffoldStatus = pageState.ScaffoldStatus, Scaffold = pageState.SelectedScaffold,
                        IsDeleted = requisitionModel.IsDeleted,
                        CostCode2Id = requisitionModel.CostCode2Id, CostCode1Id = requisitionModel.CostCode1Id,
                        CostCode3Id = requisitionModel.CostCode3Id, Comment = requisitionModel.Comment,
                    };
                }
            }

            if (!string.IsNullOrEmpty(_workPackageModel.CostCode1Id))
            {
                var costCode1 = IsLocalOnly
                    ? _data.CostCode1Models.FirstOrDefault(x => x.Id.Equals(_workPackageModel.CostCode1Id))
                    : await _jobsiteManager.GetCostCode1(_workPackageModel.CostCode1Id);

                // When working locally and the code is not in the active list, it falls back to
                // the inactive list, but only if the package's requisition names the same code.
                // For example, CostCode1Id "X" is missing from the active list and the
                // requisition's CostCode1Id is "X", so it is looked up among the inactive codes.
                // If the requisition is not found, the null-conditional gives null, which never
                // equals a non-empty id, so there is no fallback.
                if (IsLocalOnly && costCode1 == null && _workPackageModel.RequisitionId != null && _data.RequisitionModels
                    .FirstOrDefault(x => x.Id.Equals(_workPackageModel.RequisitionId))?.CostCode1Id ==
                    _workPackageModel.CostCode1Id)
                {
                    costCode1 = _data.InactiveCostCode1Models
                        .FirstOrDefault(x => x.Id.Equals(_workPackageModel.CostCode1Id));
                }

                if (costCode1 != null)
                {
                    pageState.CostCode1 = CreateCostCodeViewModel(costCode1);
                }
            }

            if (!string.IsNullOrEmpty(_workPackageModel.CostCode2Id))
            {
                var costCode2 = IsLocalOnly
                    ? _data.CostCode2Models.FirstOrDefault(x => x.Id.Equals(_workPackageModel.CostCode2Id))
                    : await _jobsiteManager.GetCostCode2(_workPackageModel.CostCode2Id);

                // Same inactive-list fallback as for the first cost code, matched against the
                // requisition's CostCode2Id.
                if (IsLocalOnly && costCode2 == null && _workPackageModel.RequisitionId != null && _data.RequisitionModels
                    .FirstOrDefault(x => x.Id.Equals(_workPackageModel.RequisitionId))?.CostCode2Id ==
                    _workPackageModel.CostCode2Id)
                {
                    costCode2 = _data.InactiveCostCode2Models
                        .FirstOrDefault(x => x.Id.Equals(_workPackageModel.CostCode2Id));
                }

                if (costCode2 != null)
                {
                    pageState.CostCode2 = CreateCostCodeViewModel(costCode2);
                }
            }

            if (!string.IsNullOrEmpty(_workPackageModel.CostCode3Id))
            {
                var costCode3 = IsLocalOnly
                    ? _data.CostCode3Models.FirstOrDefault(x => x.Id.Equals(_workPackageModel.CostCode3Id))
                    : await _jobsiteManager.GetCostCode3(_workPackageModel.CostCode3Id);

                // Same inactive-list fallback, matched against the requisition's CostCode3Id.
                if (IsLocalOnly && costCode3 == null && _workPackageModel.RequisitionId != null && _data.RequisitionModels
                    .FirstOrDefault(x => x.Id.Equals(_workPackageModel.RequisitionId))?.CostCode3Id ==
                    _workPackageModel.CostCode3Id)
                {
                    costCode3 =
                        _data.InactiveCostCode3Models.FirstOrDefault(x =>
                            x.Id.Equals(_workPackageModel.CostCode3Id));
                }

                if (costCode3 != null)
                {
                    pageState.CostCode3 = CreateCostCodeViewModel(costCode3);
                }
            }

            // Empty comments are not copied, so WorkDescription keeps its default value.
            if (!string.IsNullOrEmpty(_workPackageModel.Comments))
            {
                pageState.WorkDescription = _workPackageModel.Comments;
            }

            // A null completion stays null here; Save turns a 0 into null, so a stored 0 never
            // comes back.
            pageState.Completion = _workPackageModel.Completion;
            pageState.LemDate = currentLem.Date;
            // The retention date is fetched in both the new and the existing branch, so the page
            // always gets a minimum date.
            pageState.MinRetentionDate = await _dataRetention.GetDataRetentionDate();
            return pageState;
        }

        /// <summary>
        /// The constraint lets the same mapping serve all three cost code model types, active or
        /// inactive, since each derives from CostCodeBaseModel.
        /// </summary>
        private CostCodeViewModel CreateCostCodeViewModel<T>(T costCodeModel)
            where T : CommonNoninjectables.Models.Base.CostCodeBaseModel
        {
            var vm = new CostCodeViewModel
            {
                Id = costCodeModel.Id, Label = costCodeModel.Label, IsDeleted = costCodeModel.IsDeleted,
                IsActive = costCodeModel.IsActive,
            };
            // With Label "100" and Description "Labour" the full name is "100 (Labour)"; with a
            // null or empty description it is just "100".
            vm.FullName = !string.IsNullOrEmpty(costCodeModel.Description)
                ? $"{costCodeModel.Label} ({costCodeModel.Description})"
                : $"{costCodeModel.Label}";

            return vm;
        }
    }
}
