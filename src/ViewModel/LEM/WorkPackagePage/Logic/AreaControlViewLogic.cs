/*
 * Decides what the area picker on the work package page shows: its list of areas, its selected
 * area, and whether it is enabled, visible or mandatory. Each answer is computed from a
 * WorkPackagePageState, mostly from its WorkPackageChangeSource, which names the change that
 * triggered the refresh. Area lists come from the shared IAppDataContainer and are turned into
 * view models by the helper with one creator delegate. Read-only pages hand list building to the
 * helper instead. A scaffold or requisition selection is traced back through the data container to
 * its area, and the picker is disabled while a scaffold is selected or a requisition drives the
 * page.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic;

public class AreaControlViewLogic : IAreaControlViewLogic
{
    private readonly IAppDataContainer _data;
    private readonly IWorkPackageViewLogicHelper _helper;
    /// <summary>
    /// Used for both list building and selected-item lookup, so every area view model is built the
    /// same way from its model.
    /// </summary>
    private readonly Func<AreaModel, AreaViewModel> _viewModelCreator = areaModel => new AreaViewModel(areaModel);

    public AreaControlViewLogic(IAppDataContainer data, IWorkPackageViewLogicHelper helper)
    {
        _data = data;
        _helper = helper;
    }

    public List<AreaViewModel> GetControlSourceData(WorkPackagePageState pageState)
    {
        // Read-only pages skip all change-source rules, and the helper gets the current area to
        // build the list from.
        if (pageState.PageMode == PageMode.ReadOnly) return _helper.HandleReadOnlyMode(pageState, pageState.Area);

        // Each change source picks one filter: the whole area list, the areas of one project, or
        // the list already kept in page state.
        switch (pageState.WorkPackageChangeSource)
        {
            case WorkPackageChangeSource.NotSet:
            case WorkPackageChangeSource.SelectedScaffold:
            case WorkPackageChangeSource.SelectedRequisition:
            case WorkPackageChangeSource.LoadPage:
                // Scaffold, requisition and page-load changes, or no change source, offer every
                // area in the data container unfiltered.
                return _helper.CreateViewModelList(_data.AreaModels, _viewModelCreator);
            case WorkPackageChangeSource.SelectedProject:
                // With no project chosen, for example after the project picker is cleared, all
                // areas are offered again.
                if (pageState.Project == null) return _helper.CreateViewModelList(_data.AreaModels, _viewModelCreator);
                var selectedProjectAreaModels = _data.AreaModels.Where(a => a.ProjectId == pageState.Project.Id).ToList();
                return _helper.CreateViewModelList(selectedProjectAreaModels, _viewModelCreator);
            case WorkPackageChangeSource.SelectedArea:
                // Clearing the area narrows the list to the current project's areas if a project
                // is set, and otherwise shows all areas.
                if (pageState.Area == null)
                {
                    if (pageState.Project != null)
                    {
                        var selectedAreaAreaModels = _data.AreaModels.Where(a => a.ProjectId == pageState.Project.Id).ToList();
                        return _helper.CreateViewModelList(selectedAreaAreaModels, _viewModelCreator);
                    }
                    return _helper.CreateViewModelList(_data.AreaModels, _viewModelCreator);
                }
                // A chosen area limits the list to areas that share its project. For example, an
                // area with ProjectId 7 yields every area whose ProjectId is 7, itself included.
                var selectedAreaAreaModelsForAreaControl = _data.AreaModels.Where(a => a.ProjectId == pageState.Area.ProjectId).ToList();
                return _helper.CreateViewModelList(selectedAreaAreaModelsForAreaControl, _viewModelCreator);
            case WorkPackageChangeSource.SelectedWorkType:
            case WorkPackageChangeSource.SelectedScaffoldStatus:
            case WorkPackageChangeSource.SelectedCostCode:
            case WorkPackageChangeSource.Completion:
                // Work type, scaffold status, cost code and completion changes leave the area list
                // as it is already held in page state.
                return pageState.Areas;
            default:
                // Any enum value not handled above throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Resolves the selected area, deriving it from the chosen scaffold or requisition when that
    /// change triggered the refresh.
    /// </summary>
    public AreaViewModel? GetControlSelectedItem(WorkPackagePageState pageState)
    {
        switch (pageState.WorkPackageChangeSource)
        {
            case WorkPackageChangeSource.SelectedScaffold:
                if (pageState.SelectedScaffold == null) return null;
                var scaffoldModel = _helper.GetScaffoldModel(pageState);
                // The scaffold's AreaId is matched against the area models, and the match is
                // wrapped in a new view model rather than taken from the source list.
                var scaffoldArea = _data.AreaModels.FirstOrDefault(x => x.Id == scaffoldModel.AreaId);
                return _viewModelCreator(scaffoldArea);
            case WorkPackageChangeSource.SelectedRequisition:
                // When the requisition is cleared, the area the page already had is kept.
                if (pageState.Requisition == null) return pageState.Area;
                var reApos = _helper.GetRequisitionModel(pageState);
                // Single requires exactly one scaffold with the requisition's ScaffoldId, and
                // First requires a matching area. Otherwise these calls throw
                // InvalidOperationException.
                var reScaff = _data.ScaffoldModels.Single(x => x.Id == reApos?.ScaffoldId);
                var area = _data.AreaModels.First(x => x.Id == reScaff?.AreaId);
                return _viewModelCreator(area);
            case WorkPackageChangeSource.SelectedArea:
                if (pageState.Area == null) return null;
                return pageState.Area;
            case WorkPackageChangeSource.SelectedProject:
                // A project change always clears the area selection.
                return null;
            case WorkPackageChangeSource.NotSet:
            case WorkPackageChangeSource.SelectedWorkType:
            case WorkPackageChangeSource.SelectedScaffoldStatus:
            case WorkPackageChangeSource.SelectedCostCode:
            case WorkPackageChangeSource.Completion:
            case WorkPackageChangeSource.LoadPage:
                return pageState.Area;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public bool GetControlIsVisible(WorkPackagePageState pageState)
    {
        return true;
    }

    public bool GetControlIsEnabled(WorkPackagePageState pageState)
    {
        // Enabled only on an editable page with no selected scaffold, and not when a requisition
        // change has set a requisition.
        if (pageState.PageMode == PageMode.ReadOnly) return false;

        if (pageState.SelectedScaffold != null) return false;

        if (_helper.IsRequisitionChangeSource(pageState) && pageState.Requisition != null) return false;
        return true;
    }

    public bool GetControlIsMandatory(WorkPackagePageState pageState)
    {
        return false;
    }
}
