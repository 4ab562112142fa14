/*
 * Drives the project drop-down on the work package page: which projects it lists, which one is
 * selected, and whether it can be edited. It works from the page state, the shared project,
 * scaffold and area models, and a helper that reports which control caused the current change.
 * When selecting, the project is found through the nearest link available: the requisition first,
 * then the scaffold, then the area, each traced up to its area's project.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic
{
    public class ProjectControlViewLogic : IProjectControlViewLogic, IDropDownControlViewLogic<PairViewModel, WorkPackagePageState>
    {
        private readonly IAppDataContainer _data;
        private readonly IWorkPackageViewLogicHelper _helper;

        public ProjectControlViewLogic(IAppDataContainer data, IWorkPackageViewLogicHelper helper)
        {
            _data = data;
            _helper = helper;
        }

        public List<PairViewModel> GetControlSourceData(WorkPackagePageState pageState)
        {
            // In read-only mode the list holds only the page's own project, or nothing when there
            // is none, so the selection cannot point elsewhere.
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                if(pageState.Project != null)
                    return new List<PairViewModel> { pageState.Project };

                return new List<PairViewModel> { };
            }

            // In edit mode every project model is listed, deleted ones included and marked with
            // IsDeleted.
            return _data.ProjectModels
                .Select(x => new PairViewModel
                {
                    Id = x.Id,
                    Label = x.Label,
                    IsDeleted = x.IsDeleted
                }).ToList();
        }

        public PairViewModel GetControlSelectedItem(WorkPackagePageState pageState)
        {
            // When the project control itself caused the change, the user's choice is kept as is.
            if (_helper.IsProjectChangeSource(pageState))
            {
                return pageState.Project;
            }

            // A scaffold change that left no scaffold selected also clears the project.
            if (_helper.IsScaffoldChangeSource(pageState))
            {
                if (pageState.SelectedScaffold == null)
                    return null;
            }

            // The requisition is followed to its scaffold, then its area; Single throws unless
            // exactly one scaffold matches, and First throws when no area matches.
            if (pageState.Requisition != null)
            {
                var reqModel = _helper.GetRequisitionModel(pageState);
                var sModel = _data.ScaffoldModels.Single(x => x.Id == reqModel?.ScaffoldId);
                var aModel = _data.AreaModels.First(x => x.Id == sModel?.AreaId);
                return GetProject(aModel);
            }

            var scaffoldModelIfSelected = _helper.GetScaffoldModel(pageState);
            if (scaffoldModelIfSelected != null)
            {
                var aModel = _data.AreaModels.FirstOrDefault(x => x.Id == scaffoldModelIfSelected.AreaId);
                return GetProject(aModel);
            }           
            else if (pageState.Area != null )
            {
                var aModel = _data.AreaModels.FirstOrDefault(x => x.Id == pageState.Area.Id);
                return GetProject(aModel);
            }
            else
            {
                return pageState.Project;
            }

            // Returns a model carrying only the project Id, with no label, or null when the area
            // is null or its project is not found.
            PairViewModel GetProject(AreaModel areaModel)
            {
                var projectModel = _data.ProjectModels.FirstOrDefault(x => areaModel != null && x.Id == areaModel.ProjectId);
                if (projectModel != null)
                {
                    return new PairViewModel { Id = projectModel.Id };
                }

                return null;
            }
        }

        public bool GetControlIsVisible(WorkPackagePageState pageState)
        {
            return true;
        }

        public bool GetControlIsEnabled(WorkPackagePageState pageState)
        {
            if (pageState.PageMode == PageMode.ReadOnly)
                return false;

            // A selected scaffold already fixes the project through its area, so the control is
            // locked.
            if (pageState.SelectedScaffold != null)
                return false;
            
            if (_helper.IsScaffoldChangeSource(pageState))
            {
                if (pageState.SelectedScaffold == null)
                    return true;
                else 
                    return false;
            }

            // After a requisition change that set a requisition, the project comes from it and
            // cannot be changed.
            if (_helper.IsRequisitionChangeSource(pageState) && pageState.Requisition != null)
            {
                return false;
            }

            return true;
        }

        public bool GetControlIsMandatory(WorkPackagePageState pageState)
        {
            return false;
        }
    }
}
