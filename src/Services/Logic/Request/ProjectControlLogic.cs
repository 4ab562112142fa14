/*
 * Recomputes the project picker of the request form. A callback given to the request logic helper
 * lists every project and picks the selected project from the scaffold or area chosen in the
 * shared request state, depending on which control caused the change. It then lets the request
 * service apply business-rule disabling against the current request model.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.Services.Logic.Request;

public class ProjectControlLogic : IProjectControlLogic
{
    private readonly IRequestStateService _requestStateService;
    private readonly IRequestLogicHelper _requestLogicHelper;
    private readonly IAppDataContainer _data;
    private readonly IRequestFormModelToDtoHelper _requestFormModelToDtoHelper;
    private readonly IRequestFormControllerService _requestFormControllerService;
    private readonly IRequestService _requestService;

    public ProjectControlLogic(IRequestStateService requestPageStateService, IRequestLogicHelper requestLogicHelper, IAppDataContainer data, IConstService constService, IRequestFormModelToDtoHelper requestFormModelToDtoHelper, IRequestFormControllerService requestFormControllerService, IRequestService requestService)
    {
        _requestStateService = requestPageStateService;
        _requestLogicHelper = requestLogicHelper;
        _data = data;
        _requestFormModelToDtoHelper = requestFormModelToDtoHelper;
        _requestFormControllerService = requestFormControllerService;
        _requestService = requestService;
    }

    public DataPickerDto Update()
    {
        return _requestLogicHelper.Update<DataPickerDto>(_requestStateService.ProjectDto, targetDto =>
        {
            // Both are read up front from shared state; either is null when that picker has no DTO
            // or nothing selected.
            DropDownItemDto? scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
            DataPickerItemDto? areaItemDto = _requestStateService.AreaDto?.SelectedItem;
            // The item source starts as every project; only the scaffold branch narrows it later.
            targetDto.ItemSource = _data.ProjectModels.Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).ToList();

            // The change source decides how the selection is found. A change in this picker keeps
            // the current selection, a change from the scaffold picker forces the scaffold's
            // project, and any other source derives the project from the area first, then from the
            // scaffold.
            switch (_requestFormControllerService.Path.GetChangeSource(RequestFormDatabaseField.ProjectControl))
            {
                case RequestFormDatabaseField.ProjectControl:
                    break;
                case RequestFormDatabaseField.ScaffoldControl:
                    // Walks from scaffold to area to project through the two joins; for example,
                    // scaffold 7 in area 3 of project 12 yields project 12. First throws if the
                    // selected scaffold id has no matching area and project, so the three
                    // collections must agree.
                    ProjectModel? projectModel = scaffoldItemDto is null ? null : _data.ProjectModels
                        .Join(_data.AreaModels, project => project.Id, area => area.ProjectId, (project, area) => new { project, area })
                        .Join(_data.ScaffoldModels, a => a.area.Id, scaffold => scaffold.AreaId, (a, scaffold) => new { a.project, a.area, scaffold })
                        .Where(a => a.scaffold.Id == scaffoldItemDto!.Id)
                        .Select(a => new ProjectModel
                        {
                            Id = a.project.Id,
                            Label = a.project.Label,
                            IsDeleted = a.project.IsDeleted,
                        }).First();

                    // With no scaffold selected, the project selection is cleared and the full
                    // list stays. Otherwise the list is cut down to that one project, so the
                    // picker offers only it.
                    targetDto.SelectedItem = projectModel == null ? null : _requestFormModelToDtoHelper.CreateDataPickerItemDto(projectModel);
                    if (projectModel != null)
                    {
                        targetDto.ItemSource = [targetDto.SelectedItem];
                    }
                    break;
                default:
                    // An area selection wins over a scaffold selection, and if neither is set,
                    // SelectedItem keeps what the target DTO already held. Unlike the scaffold
                    // case, the item source is not narrowed here.
                    if (areaItemDto != null)
                    {
                        targetDto.SelectedItem = _data.ProjectModels
                            .Join(_data.AreaModels, project => project.Id, area => area.ProjectId, (project, area) => new { project, area })
                            .Where(a => a.area.Id == areaItemDto.Id)
                            .Select(a => new ProjectModel
                            {
                                Id = a.project.Id,
                                Label = a.project.Label,
                                IsDeleted = a.project.IsDeleted,
                            }).Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).First();
                    }
                    else if (scaffoldItemDto != null)
                    {
                        // This is the same scaffold-to-area-to-project walk as above, and it also
                        // needs a match for First.
                        targetDto.SelectedItem = _data.ProjectModels
                            .Join(_data.AreaModels, project => project.Id, area => area.ProjectId, (project, area) => new { project, area })
                            .Join(_data.ScaffoldModels, a => a.area.Id, scaffold => scaffold.AreaId, (a, scaffold) => new { a.project, a.area, scaffold })
                            .Where(a => a.scaffold.Id == scaffoldItemDto.Id)
                            .Select(a => new ProjectModel
                            {
                                Id = a.project.Id,
                                Label = a.project.Label,
                                IsDeleted = a.project.IsDeleted,
                            }).Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).First();
                    }
                    break;
            }

            // This runs after the list and selection are settled, so the disable check sees the
            // final DTO.
            _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.ProjectControl, _requestFormControllerService.RequestModel);
            return targetDto;
        });
    }
}
