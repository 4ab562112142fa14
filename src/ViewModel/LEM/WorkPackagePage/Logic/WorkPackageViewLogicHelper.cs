/*
 * Answers lookups for the work package page by reading the shared app data container, the
 * persisted current user and one service call. Filtering follows ids from project to areas to
 * scaffolds to requisitions. Each change-source check compares the page state's recorded change
 * source with one enum value, so callers can branch on what triggered a refresh. Nothing is
 * cached, so every call reflects the container's current lists. Scaffold dropdown rows join a
 * scaffold to its area and project.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic
{
    public class WorkPackageViewLogicHelper : IWorkPackageViewLogicHelper
    {
        private readonly IAppDataContainer _data;
        private readonly IAppDataContainerService _appDataContainerService;
        private readonly IPersistedMemoryService _persistedMemory;

        public WorkPackageViewLogicHelper(IAppDataContainer data, IAppDataContainerService appDataContainerService, IPersistedMemoryService persistedMemory)
        {
            _data = data;
            _appDataContainerService = appDataContainerService;
            _persistedMemory = persistedMemory;
        }

        public bool IsLemOnJobsiteEnabled => _data.Jobsite.IsLemEnabled;

        public bool IsRequisitionOnJobsiteEnabled => _data.Jobsite.IsRequisitionEnabled;

        public bool IsRequisitionForUserEnabled => _persistedMemory.CurrentUser.Requestor;

        /// <summary>
        /// Wraps one value in a list for read-only display: null gives an empty list, and any other
        /// value gives a one-element list.
        /// </summary>
        public List<T> HandleReadOnlyMode<T>(WorkPackagePageState pageState, T property)
        {
            return property == null ? new List<T>() : [property];
        }

        public List<TViewModel> CreateViewModelList<TViewModel, TModel>(List<TModel> modelList, Func<TModel, TViewModel> viewModelCreator)
        {
            // Select keeps the order and count of modelList, calling viewModelCreator once per
            // model.
            return modelList.Select(viewModelCreator).ToList();
        }

        public bool IsProjectChangeSource(WorkPackagePageState pageState) => pageState.WorkPackageChangeSource == WorkPackageChangeSource.SelectedProject;

        public bool IsAreaChangeSource(WorkPackagePageState pageState) => pageState.WorkPackageChangeSource == WorkPackageChangeSource.SelectedArea;

        public bool IsRequisitionChangeSource(WorkPackagePageState pageState) => pageState.WorkPackageChangeSource == WorkPackageChangeSource.SelectedRequisition;

        public bool IsWorkTypeChangeSource(WorkPackagePageState pageState) => pageState.WorkPackageChangeSource == WorkPackageChangeSource.SelectedWorkType;

        public bool IsScaffoldChangeSource(WorkPackagePageState pageState) => pageState.WorkPackageChangeSource == WorkPackageChangeSource.SelectedScaffold;

        public bool IsCostCodeChangeSource(WorkPackagePageState pageState) => pageState.WorkPackageChangeSource == WorkPackageChangeSource.SelectedCostCode;

        public bool IsStatusChangeSource(WorkPackagePageState pageState) => pageState.WorkPackageChangeSource == WorkPackageChangeSource.SelectedScaffoldStatus;

        public bool IsLoadPageChangeSource(WorkPackagePageState pageState) => pageState.WorkPackageChangeSource == WorkPackageChangeSource.LoadPage;

        public bool IsCompletionChangeSource(WorkPackagePageState pageState) => pageState.WorkPackageChangeSource == WorkPackageChangeSource.Completion;

        public List<ScaffoldModel> GetScaffoldsByProject(string projectId)
        {
            // Collects the project's areas first; a scaffold is kept only if its AreaId matches
            // one of them, so scaffolds in other projects' areas drop out.
            var areaModels = _data.AreaModels.Where(area => area.ProjectId == projectId).ToList();

            return _data.ScaffoldModels.Where(scaffold => areaModels.Any(area => area.Id == scaffold.AreaId)).ToList();
        }

        public List<RequisitionModel> GetRequisitionsByProjectAndArea(WorkPackagePageState pageState)
        {
            // With neither project nor area selected, neither filter runs and the container's own
            // requisition list is returned unfiltered.
            var requisitions = _data.RequisitionModels;

            // Project-only filter: project to its areas, areas to their scaffolds, scaffolds to
            // requisitions whose ScaffoldId matches.
            if (pageState.Project != null && pageState.Area == null)
            {
                // First throws InvalidOperationException if the selected project's id is not in
                // the container.
                var project = _data.ProjectModels.First(x => x.Id == pageState.Project.Id);
                var areaModels = _data.AreaModels.Where(x => x.ProjectId == project.Id).ToList();
                var scaffolds = _data.ScaffoldModels.Where(x => areaModels.Any(y => y.Id == x.AreaId)).ToList();
                requisitions = requisitions.Where(x => scaffolds.Any(z => z.Id == x.ScaffoldId)).ToList();
            }

            // When an area is set, only the area filter runs, even if a project is also selected.
            if (pageState.Area != null)
            {
                var areaModels = _data.AreaModels.Where(x => x.Id == pageState.Area.Id).ToList();
                var scaffolds = _data.ScaffoldModels.Where(x => areaModels.Any(y => y.Id == x.AreaId)).ToList();
                requisitions = requisitions.Where(x => scaffolds.Any(z => z.Id == x.ScaffoldId)).ToList();
            }

            return requisitions;
        }

        public RequisitionModel GetRequisitionModel(WorkPackagePageState pageState)
        {
            // With no requisition selected, the lookup matches against a null id; SingleOrDefault
            // throws if more than one model matches.
            return _data.RequisitionModels.SingleOrDefault(x => x.Id == pageState.Requisition?.Id);
        }

        private ScaffoldModel GetScaffoldModelFromSelectedScaffold(WorkPackagePageState pageState)
        {
            // Throws if Project or SelectedScaffold is null; returns null if the scaffold lies
            // outside the project.
            return GetScaffoldsByProject(pageState.Project.Id).FirstOrDefault(x => x.Id == pageState.SelectedScaffold.Id);
        }

        public ScaffoldModel GetScaffoldModel(WorkPackagePageState pageState)
        {
            return _data.ScaffoldModels.SingleOrDefault(x => x.Id == pageState.SelectedScaffold?.Id);
        }

        /// <summary>
        /// Gets a work type that has a default workType associated with the scaffoldStatus
        /// </summary>
        /// <returns> default work type </returns>
        public WorkTypeModel GetWorkTypeModelByScaffoldStatusId(string scaffoldStatusId)
        {
            // A null or empty status id returns null without searching.
            if (string.IsNullOrEmpty(scaffoldStatusId)) return null;

            // An unknown status id leaves scaffoldStatus null.
            var scaffoldStatus = _data.ScaffoldStatusModels.FirstOrDefault(x => x.Id.Equals(scaffoldStatusId));

            // With no status or no default work type id, no Id equals null, so the result is null.
            return _data.WorkTypeModels.FirstOrDefault(x => x.Id.Equals(scaffoldStatus?.DefaultWorkTypeId));
        }

        public ScaffoldModel GetScaffoldModel(string requisitionId)
        {
            // Delegates the requisition-to-scaffold lookup to the container service.
            return _appDataContainerService.GetScaffoldByRequisitionId(requisitionId);
        }

        public DropDownViewModel CreateScaffoldViewModel(ScaffoldModel scaffoldModel)
        {
            // Single throws if the scaffold's area or that area's project is missing or present
            // more than once.
            var area = _data.AreaModels.Single(x => x.Id == scaffoldModel.AreaId);
            var project = _data.ProjectModels.Single(x => x.Id == area.ProjectId);

            var vm = new DropDownViewModel
            {
                Id = scaffoldModel.Id,
                Label = scaffoldModel.Label,
                Description = project!.Label + "   " + area!.Label,
                IsDeleted = scaffoldModel.IsDeleted
            };

            return vm;
        }
    }
}
