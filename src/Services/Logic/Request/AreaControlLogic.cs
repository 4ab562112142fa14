/*
 * Builds the area picker for the request form, choosing its list and selection by which control
 * triggered the change. When the change came from the scaffold control, the area is taken from the
 * selected scaffold and the list is narrowed to that area's project. Otherwise the list follows
 * the selected project. Scaffold and project selections are read from IRequestStateService, and
 * the business-logic disable step is applied after the list and selection are set.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    public class AreaControlLogic : IAreaControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IRequestFormModelToDtoHelper _requestFormModelToDtoHelper;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IRequestService _requestService;

        public AreaControlLogic(IRequestStateService requestPageStateService, IRequestLogicHelper requestLogicHelper, IAppDataContainer data, IRequestFormModelToDtoHelper requestFormModelToDtoHelper, IRequestFormControllerService requestFormControllerService, IRequestService requestService)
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
            return _requestLogicHelper.Update(_requestStateService.AreaDto, targetDto =>
            {
                var scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
                var projectItemDto = _requestStateService.ProjectDto?.SelectedItem;

                targetDto.ItemSource = _data.AreaModels.Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).ToList();

                // GetChangeSource reports which control's change led to this update. Only a change
                // coming from the scaffold control lets the scaffold dictate the area.
                if (_requestFormControllerService.Path.GetChangeSource(RequestFormDatabaseField.AreaControl) == RequestFormDatabaseField.ScaffoldControl)
                {
                    if (scaffoldItemDto != null)
                    {
                        // Joins areas to scaffolds on AreaId and keeps the row for the selected
                        // scaffold, copying Id, Label, IsDeleted and ProjectId into a fresh
                        // AreaModel. First throws if the scaffold id matches no scaffold or if its
                        // AreaId matches no area.
                        var areaItem = _data.AreaModels
                            .Join(
                                _data.ScaffoldModels,
                                area => area.Id,
                                scaffold => scaffold.AreaId,
                                (area, scaffold) => new { area, scaffold })
                            .Where(a => a.scaffold.Id == scaffoldItemDto.Id)
                            .Select(a => new AreaModel { Id = a.area.Id, Label = a.area.Label, IsDeleted = a.area.IsDeleted, ProjectId = a.area.ProjectId })
                            .First();
                        targetDto.SelectedItem = _requestFormModelToDtoHelper.CreateDataPickerItemDto(areaItem);

                        // The list is narrowed to the derived area's project. For example, a
                        // scaffold in an area of project P leaves only P's areas in the picker.
                        targetDto.ItemSource = _data.AreaModels
                            .Where(a => a.ProjectId == areaItem.ProjectId)
                            .Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).ToList();
                    }
                    else
                    {
                        // With the scaffold cleared, the area selection is cleared too and every
                        // area is offered.
                        targetDto.SelectedItem = null;
                        
                        targetDto.ItemSource = _data.AreaModels.Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).ToList();
                    }
                }
                else
                {
                    // A project change narrows the list but leaves SelectedItem as it was, even if
                    // that item belongs to another project.
                    if (projectItemDto != null)
                    {
                        targetDto.ItemSource = _data.AreaModels
                            .Where(a => a.ProjectId == projectItemDto.Id)
                            .Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).ToList();
                    }
                    else
                    {
                        // With no project chosen, all areas are offered and any prior selection is
                        // dropped.
                        targetDto.ItemSource = _data.AreaModels.Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x)).ToList();
                        targetDto.SelectedItem = null;
                    }
                }

                _requestService.DisableDueToBusinessLogic(
                    targetDto,
                    RequestFormDatabaseField.AreaControl,
                    _requestFormControllerService.RequestModel);
                
                return targetDto;
            });
        }
    }
}
