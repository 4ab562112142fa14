/*
 * Decides the contents, selection and enabled state of the area drop-down on the inspection task
 * page from the current InspectionTaskPageState. The list and the selection depend on which
 * control raised the change (ChangeSource). A project choice narrows the list to that project's
 * areas, an area choice keeps the list to its own project's areas, and a scaffold choice derives
 * the selected area from the scaffold. Lists are built from the in-memory area models through the
 * shared helper, and one creator wraps each model in an AreaViewModel.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.LEM.WorkPackagePage;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic;

public class AreaControlViewLogic(
    IAppDataContainer data,
    IInspectionTaskViewLogicHelper helper)
    : IAreaControlViewLogic
{
    private readonly IAppDataContainer _data = data;
    private readonly IInspectionTaskViewLogicHelper _helper = helper;

    /// <summary>
    /// Used both for building lists and for scaffold-driven selection, so both produce
    /// AreaViewModel wrappers the same way.
    /// </summary>
    private readonly Func<AreaModel, AreaViewModel> _viewModelCreator =
            areaModel => new AreaViewModel(areaModel);

    public List<AreaViewModel> GetControlSourceData(InspectionTaskPageState pageState)
    {
        // In read-only mode the list holds only the current area, or is empty when none is set, so
        // nothing else can be picked.
        if (pageState.PageMode == PageMode.ReadOnly)
        {
            return _helper
                .HandleReadOnlyMode(pageState, pageState.Area);
        }

        // Example: after picking project P1, the list holds only areas whose ProjectId is P1.
        // After picking area A whose ProjectId is P2, it holds all areas of P2, so the user can
        // switch to a sibling area. Date and ready-to-sync changes return the existing Areas list
        // untouched, and any other change source throws.
        return pageState.ChangeSource switch
        {
            InspectionTaskChangeSource.NotSet or
            InspectionTaskChangeSource.SelectedScaffold or
            InspectionTaskChangeSource.LoadPage =>

                _helper.CreateViewModelList(_data.AreaModels, _viewModelCreator),

            InspectionTaskChangeSource.SelectedProject =>

                pageState.Project == null
                ? _helper.CreateViewModelList(_data.AreaModels, _viewModelCreator)
                : _helper.CreateViewModelList(
                    _data.AreaModels
                        .Where(a =>
                            a.ProjectId == pageState.Project.Id)
                        .ToList(),
                        _viewModelCreator),

            InspectionTaskChangeSource.SelectedArea =>

                pageState.Area == null
                    ? pageState.Project != null
                        ? _helper.CreateViewModelList(
                            _data.AreaModels
                                .Where(a =>
                                    a.ProjectId == pageState.Project.Id)
                                .ToList(),
                                _viewModelCreator)

                        : _helper.CreateViewModelList(
                            _data.AreaModels,
                            _viewModelCreator)
                    : _helper.CreateViewModelList(
                        _data.AreaModels
                            .Where(a =>
                                a.ProjectId == pageState.Area.ProjectId)
                            .ToList(),
                            _viewModelCreator),

            InspectionTaskChangeSource.PlannedInspectionDate or
            InspectionTaskChangeSource.IsReadyToSync => pageState.Areas,

            _ => throw new ArgumentOutOfRangeException(),
        };
    }

    public AreaViewModel? GetControlSelectedItem(InspectionTaskPageState pageState)
    {
        // A scaffold choice selects that scaffold's area, and a project choice clears the area.
        // The remaining listed change sources keep the current area.
        switch (pageState.ChangeSource)
        {
            case InspectionTaskChangeSource.SelectedScaffold:
                if (pageState.SelectedScaffold == null)
                    return null;

                // The area is found by matching the scaffold's AreaId against the loaded area
                // models.
                var scaffoldModel = _helper.GetScaffoldModel(pageState);

                return _viewModelCreator(_data.AreaModels
                    .FirstOrDefault(x =>
                        x.Id == scaffoldModel.AreaId));

            case InspectionTaskChangeSource.SelectedArea:
                return pageState.Area == null
                    ? null
                    : pageState.Area;

            case InspectionTaskChangeSource.SelectedProject:
                return null;

            case InspectionTaskChangeSource.PlannedInspectionDate:
            case InspectionTaskChangeSource.NotSet:
            case InspectionTaskChangeSource.LoadPage:
            case InspectionTaskChangeSource.IsReadyToSync:
                return pageState.Area;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public bool GetControlIsVisible(InspectionTaskPageState pageState)
    {
        return true;
    }

    public bool GetControlIsEnabled(InspectionTaskPageState pageState)
    {
        // The area is locked in read-only mode, once the task is marked ready to sync, and while a
        // scaffold is selected, because the area then follows from the scaffold.
        if (pageState.PageMode == PageMode.ReadOnly)
            return false;

        if (pageState.IsReadyToSync)
            return false;

        if (pageState.SelectedScaffold != null)
            return false;

        return true;
    }

    public bool GetControlIsMandatory(InspectionTaskPageState pageState)
    {
        return false;
    }
}
