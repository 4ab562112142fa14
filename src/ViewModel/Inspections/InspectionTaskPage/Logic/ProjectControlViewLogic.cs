/*
 * Works out the project dropdown's options, selection and enabled state from the inspection task
 * page state. In editable mode the selected project is derived from the selected scaffold first,
 * then from the chosen area, and finally from the page's own project. The dropdown is locked while
 * a scaffold is selected, so the project follows the scaffold. The helper decides which control
 * triggered the change and finds the scaffold model.
 */
using System.Collections.Generic;
using System.Linq;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic;

public class ProjectControlViewLogic : IProjectControlViewLogic
{
    private readonly IAppDataContainer _data;
    private readonly IInspectionTaskViewLogicHelper _helper;

    public ProjectControlViewLogic(IAppDataContainer data, IInspectionTaskViewLogicHelper helper)
    {
        _data = data;
        _helper = helper;
    }

    public List<PairViewModel> GetControlSourceData(InspectionTaskPageState pageState)
    {
        // In read-only mode only the current project is offered, or an empty list when there is
        // none.
        if (pageState.PageMode == ViewModel.Enums.PageMode.ReadOnly)
        {
            if (pageState.Project != null)
                return new List<PairViewModel> { pageState.Project };

            return new List<PairViewModel>();
        }

        // In editable mode every project is offered, and each one carries its IsDeleted flag.
        return new List<PairViewModel>(_data.ProjectModels.Select(x => new PairViewModel
        {
            Id = x.Id,
            Label = x.Label,
            IsDeleted = x.IsDeleted
        }));
    }

    public PairViewModel GetControlSelectedItem(InspectionTaskPageState pageState)
    {
        // When the user has just changed the project, that choice is kept as it is instead of
        // being derived.
        if (_helper.IsProjectChangeSource(pageState))
        {
            return pageState.Project;
        }
        // Clearing the scaffold also clears the project selection instead of deriving it from the
        // area.
        if (_helper.IsScaffoldChangeSource(pageState) && pageState.SelectedScaffold == null)
            return null;

        // Returns an item with only Id set, so Label stays unset. A null area, or a ProjectId that
        // matches no project, gives null.
        PairViewModel MapProject(AreaModel areaModel)
        {
            var projectModel = _data.ProjectModels.FirstOrDefault(x => areaModel != null && x.Id == areaModel.ProjectId);
            if (projectModel != null)
            {
                return new PairViewModel
                {
                    Id = projectModel.Id
                };
            }

            return null;
        }

        // The scaffold takes precedence over the area. For example, a scaffold with AreaId 5 whose
        // area has ProjectId 2 yields project 2, even if pageState.Area points elsewhere.
        var scaffoldModelIfSelected = _helper.GetScaffoldModel(pageState);
        if (scaffoldModelIfSelected != null)
        {
            var scaffoldArea = _data.AreaModels.FirstOrDefault(x => x.Id == scaffoldModelIfSelected.AreaId);
            return MapProject(scaffoldArea);
        }

        if (pageState.Area != null)
        {
            var area = _data.AreaModels.FirstOrDefault(x => x.Id == pageState.Area.Id);
            return MapProject(area);
        }

        return pageState.Project;
    }

    public bool GetControlIsVisible(InspectionTaskPageState pageState)
    {
        return true;
    }

    public bool GetControlIsEnabled(InspectionTaskPageState pageState)
    {
        if (pageState.IsReadyToSync == true)
            return false;

        if (pageState.PageMode == ViewModel.Enums.PageMode.ReadOnly)
            return false;

        // A selected scaffold fixes the project, because the selection is derived from the
        // scaffold's area.
        if (pageState.SelectedScaffold != null)
            return false;

        if (_helper.IsScaffoldChangeSource(pageState))
        {
            return pageState.SelectedScaffold == null;
        }

        return true;
    }

    public bool GetControlIsMandatory(InspectionTaskPageState pageState)
    {
        // A project is never required, since it can be derived from the area or the scaffold.
        return false;
    }
}
