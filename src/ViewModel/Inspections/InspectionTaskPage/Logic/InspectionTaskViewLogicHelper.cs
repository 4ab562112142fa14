/*
 * Provides shared lookups for the inspection task controls: list building, read-only lists,
 * change-source checks and scaffold filtering by project and area. All of these work over the
 * in-memory models from the app data container. Scaffolds link to projects only through their
 * area, so each project filter first collects the project's areas and then keeps the scaffolds
 * whose AreaId is among them.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic;

public class InspectionTaskViewLogicHelper
    : IInspectionTaskViewLogicHelper
{
    private readonly IAppDataContainer _data;

    public InspectionTaskViewLogicHelper(IAppDataContainer data)
    {
        _data = data;
    }

    public List<T> HandleReadOnlyMode<T>(InspectionTaskPageState pageState, T property)
    {
        // Turns one current value into a one-item list, or an empty list when it is null, for
        // drop-downs that may show only the saved choice.
        return property is not null ? [property] : [];
    }

    public List<TViewModel> CreateViewModelList<TViewModel, TModel>(
       List<TModel> modelList,
       Func<TModel, TViewModel> viewModelCreator)
    {
        // Maps every model through the creator into a new list, keeping the source order.
        return [.. modelList.Select(viewModelCreator)];
    }

    public bool IsInspectionEnabled { get; }

    public bool IsProjectChangeSource(InspectionTaskPageState pageState)
    {
        return pageState.ChangeSource == InspectionTaskChangeSource.SelectedProject;
    }

    public bool IsAreaChangeSource(InspectionTaskPageState pageState)
    {
        return pageState.ChangeSource == InspectionTaskChangeSource.SelectedArea;
    }

    public bool IsScaffoldChangeSource(InspectionTaskPageState pageState)
    {
        return pageState.ChangeSource == InspectionTaskChangeSource.SelectedScaffold;
    }

    public List<ScaffoldModel> GetScaffoldsByProjectAndArea(InspectionTaskPageState pageState)
    {
        // An area filter wins over a project filter. With an area set, only its scaffolds remain.
        // With only a project set, scaffolds in any of its areas remain. With neither, all
        // scaffold models are returned. First throws if the selected project id is not among the
        // project models.
        List<ScaffoldModel> scaffolds = _data.ScaffoldModels;

        if (pageState.Project is not null && pageState.Area is null)
        {
            var projectModel = _data.ProjectModels
                .First(x => x.Id == pageState.Project.Id);

            var areaModels = _data
                .AreaModels
                .Where(x => x.ProjectId == projectModel.Id)
                .ToList();

            scaffolds = scaffolds
                .Where(x => areaModels.Any(y => y.Id == x.AreaId))
                .ToList();
        }

        if (pageState.Area is not null)
        {
            var areaModels = _data
                  .AreaModels
                  .Where(x => x.Id == pageState.Area.Id)
                  .ToList();

            scaffolds = scaffolds
                .Where(x => areaModels.Any(y => y.Id == x.AreaId))
                .ToList();
        }

        return scaffolds;
    }

    public List<ScaffoldModel> GetScaffoldsByProject(string projectId)
    {
        var areaModels = _data
            .AreaModels
            .Where(area => area.ProjectId == projectId)
            .ToList();

        return _data
            .ScaffoldModels
            .Where(scaffold =>
                areaModels
                    .Any(area => area.Id == scaffold.AreaId))
            .ToList();
    }

    public DropDownViewModel CreateScaffoldViewModel(
        ScaffoldModel scaffoldModel,
        ScaffoldStatusViewModel? scaffoldStatus = null)
    {
        // Single throws when the scaffold's area, or that area's project, is missing or appears
        // more than once. Example: project Alpha and area North give the description "Alpha
        // North", with three spaces between them.
        var areaModel = _data.AreaModels.Single(x => x.Id == scaffoldModel.AreaId);
        var projectModel = _data.ProjectModels.Single(x => x.Id == areaModel.ProjectId);

        return new DropDownViewModel
        {
            Id = scaffoldModel.Id,
            Label = scaffoldModel.Label,
            Description = projectModel.Label + "   " + areaModel.Label,
            IsDeleted = scaffoldModel.IsDeleted,
        };
    }

    public ScaffoldModel? GetScaffoldModel(InspectionTaskPageState pageState)
    {
        // Matches the selected scaffold's Id. SingleOrDefault throws if two scaffold models share
        // that Id.
        return _data
             .ScaffoldModels
             .SingleOrDefault(x => x.Id == pageState.SelectedScaffold?.Id);
    }
}
