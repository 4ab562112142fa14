/*
 * Drives the type-of-scaffold picker on a request form. It rebuilds the picker's items from the
 * app data, then chooses the selection, editability and visibility from the requisition type and
 * the selected scaffold. The defaults model provides the default type id, which is used when the
 * scaffold has no meaningful stored type. For erect requisitions, a stored type other than the
 * default is shown locked. Otherwise the default is selected and left editable. Any other
 * requisition type, or none, clears and hides the picker and returns before the request service's
 * business-logic disable step.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;
using System.Linq;

namespace ZalreTia.Services.Logic.Request;

public class TypeOfScaffoldControlLogic : ITypeOfScaffoldControlLogic
{
    private readonly IRequestStateService _requestStateService;
    private readonly IRequestLogicHelper _requestLogicHelper;
    private readonly IAppDataContainer _data;
    private readonly IRequestFormModelToDtoHelper _requestFormModelToDtoHelper;
    private readonly IRequestService _requestService;
    private readonly IRequestFormControllerService _requestFormControllerService;
    private readonly IConstService _consts;
    private readonly IScaffoldService _scaffoldService;

    public TypeOfScaffoldControlLogic(
        IRequestStateService requestPageStateService,
        IRequestLogicHelper requestLogicHelper,
        IAppDataContainer data,
        IRequestFormModelToDtoHelper requestFormModelToDtoHelper,
        IRequestService requestService,
        IRequestFormControllerService requestFormControllerService,
        IConstService consts,
        IScaffoldService scaffoldService
    )
    {
        _requestStateService = requestPageStateService;
        _requestLogicHelper = requestLogicHelper;
        _data = data;
        _requestFormModelToDtoHelper = requestFormModelToDtoHelper;
        _requestService = requestService;
        _requestFormControllerService = requestFormControllerService;
        _consts = consts;
        _scaffoldService = scaffoldService;
    }

    public DataPickerDto Update()
    {
        return _requestLogicHelper.Update(_requestStateService.TypeOfScaffoldDto, (DataPickerDto targetDto) =>
        {
            // Items are rebuilt on every update, so the Single lookups below search this fresh
            // list rather than a stale one.
            targetDto.ItemSource = _data.TypeOfScaffoldModels
                .Select(x => _requestFormModelToDtoHelper.CreateDataPickerItemDto(x))
                .ToList();
            DataPickerItemDto? requisitionTypeItem = _requestStateService.RequisitionTypeDto?.SelectedItem;
            DropDownItemDto? scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
            var definedValues = _data.DefaultsModel;
            // One field key serves both the workflow check and the business-logic disable step.
            var field = RequestFormDatabaseField.TypeOfScaffoldControl;
            if (requisitionTypeItem != null)
            {
                if (requisitionTypeItem.Id == _consts.RequisitionType.Erect)
                {
                    if (scaffoldItemDto != null)
                    {
                        var scaffoldDto = _scaffoldService.GetFullScaffoldData(scaffoldItemDto.Id);
                        var typeOfScaffold = scaffoldDto.ScaffoldStateModel.TypeOfScaffoldId;
                        // A stored type equal to the default id is handled like no stored type, so
                        // the default is selected but stays editable.
                        if (!string.IsNullOrEmpty(typeOfScaffold) && typeOfScaffold != definedValues.ModTypeOfScaffoldId)
                        {
                            // Single throws unless exactly one item carries the stored id.
                            targetDto.SelectedItem = targetDto.ItemSource.Single(i => i.Id == typeOfScaffold);
                            targetDto.IsEnabled = false;
                        }
                        else
                        {
                            // This also throws if the default id is missing from the freshly built
                            // items.
                            DataPickerItemDto defaultItem = targetDto.ItemSource.Single(i => i.Id == definedValues.ModTypeOfScaffoldId);
                            targetDto.SelectedItem = defaultItem;
                            targetDto.IsEnabled = true;
                        }
                        targetDto.IsVisible = true;
                    }
                    else if(_requestService.IsWorkflowEnabled(field, _requestFormControllerService.RequestModel)) 
                    {
                        // Reached only with no scaffold selected and the workflow enabled for this
                        // field. When the workflow is off, the picker keeps its previous
                        // selection, enabled state and visibility.
                        DataPickerItemDto defaultItem = targetDto.ItemSource.Single(i => i.Id == definedValues.ModTypeOfScaffoldId);
                        targetDto.SelectedItem = defaultItem;
                        targetDto.IsEnabled = true;
                        targetDto.IsVisible = true;
                    }
                }
                else
                {
                    // Requisition types other than erect clear the selection and hide the picker.
                    targetDto.SelectedItem = default;
                    targetDto.IsEnabled = false;
                    targetDto.IsVisible = false;
                    return targetDto;
                }
            }
            else
            {
                // With no requisition type selected, the picker is reset the same way, skipping
                // the business-logic step.
                targetDto.SelectedItem = default;
                targetDto.IsEnabled = false;
                targetDto.IsVisible = false;
                return targetDto;
            }
            // Runs for the erect branches only, and may disable the picker according to the
            // current request model.
            _requestService.DisableDueToBusinessLogic(targetDto, field , _requestFormControllerService.RequestModel);
            return targetDto;
        });
    }
}
