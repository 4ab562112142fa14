/*
 * Works out the value, editability and visibility of the scaffold length field on a request form
 * from the selected requisition type and scaffold. Update passes the length DTO from the request
 * state service to the logic helper, and the callback sets the DTO's fields. For an erect
 * requisition whose scaffold already has stored dimensions, the stored length is shown locked.
 * With no scaffold, or a scaffold without stored dimensions, the field starts at 0 and is
 * editable. Any other requisition type hides the field. On the visible paths the request service
 * may then disable it for the current request model.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request;

public class ScaffoldLenghtControlLogic : IScaffoldLenghtControlLogic
{
    private readonly IRequestStateService _requestStateService;
    private readonly IRequestLogicHelper _requestLogicHelper;
    private readonly IConstService _consts;
    private readonly IRequestService _requestService;
    private readonly IRequestFormControllerService _requestFormControllerService;
    private readonly IScaffoldService _scaffoldService;

    public ScaffoldLenghtControlLogic(
        IRequestStateService requestPageStateService,
        IRequestLogicHelper requestLogicHelper,
        IRequestService requestService,
        IRequestFormControllerService requestFormControllerService,
        IConstService consts,
        IScaffoldService scaffoldService
    )
    {
        _requestStateService = requestPageStateService;
        _requestLogicHelper = requestLogicHelper;
        _requestService = requestService;
        _requestFormControllerService = requestFormControllerService;
        _consts = consts;
        _scaffoldService = scaffoldService;
    }

    /// <summary>
    /// The callback reads the requisition type and scaffold selections when it runs, so the result
    /// follows whatever those DTOs hold in the state service at that moment.
    /// </summary>
    public NumericDto Update()
    {
        return _requestLogicHelper.Update(_requestStateService.ScaffoldLenghtDto, (NumericDto targetDto) =>
        {
            DataPickerItemDto? requisitionTypeItem = _requestStateService.RequisitionTypeDto?.SelectedItem;
            DropDownItemDto? scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
            if (requisitionTypeItem != null && requisitionTypeItem.Id == _consts.RequisitionType.Erect)
            {
                if (scaffoldItemDto != null)
                {
                    // Loads the full scaffold data for the selected item's Id, so its stored
                    // dimensions can be checked.
                    ScaffoldDto scaffoldDto = _scaffoldService.GetFullScaffoldData(scaffoldItemDto.Id);
                    // If any dimension is stored, the length is copied from the decimal state
                    // model (for example 12.5m becomes 12.5 as a double), and the user cannot
                    // change it.
                    if (_scaffoldService.AnyDimensionExistOnScaffold(scaffoldDto))
                    {
                        // When the length is null but another dimension exists, Value is reset to
                        // 0 and the field is locked.
                        if (scaffoldDto.ScaffoldStateModel.Length != null)
                            targetDto.Value = decimal.ToDouble((decimal)scaffoldDto.ScaffoldStateModel.Length);
                        else
                            targetDto.Value = 0;
                        targetDto.IsEnabled = false;
                    }
                    else
                    {
                        // A scaffold with no stored dimensions leaves the length for the user to
                        // enter, starting from 0.
                        targetDto.Value = 0;
                        targetDto.IsEnabled = true;
                    }
                    targetDto.IsVisible = true;
                }
                else
                {
                    targetDto.Value = 0;
                    targetDto.IsEnabled = true;
                    targetDto.IsVisible = true;
                }
            }
            else
            {
                // A non-erect or missing requisition type zeroes, disables and hides the field,
                // and the early return skips the business-logic step below.
                targetDto.Value = 0;
                targetDto.IsEnabled = false;
                targetDto.IsVisible = false;
                return targetDto;
            }
            // Reached only on the visible paths. It may disable the field further according to the
            // current request model.
            _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.ScaffoldLenghtControl, _requestFormControllerService.RequestModel);
            return targetDto;
        });
    }
}
