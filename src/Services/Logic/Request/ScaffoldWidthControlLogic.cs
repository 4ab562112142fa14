/*
 * Mirrors the length logic for the scaffold width field. It derives the width's value, editability
 * and visibility from the requisition type and the selected scaffold. The callback passed to the
 * logic helper fetches the full scaffold data through the scaffold service. If any dimension is
 * stored on the scaffold, the stored width is displayed and locked. With no scaffold, or no stored
 * dimensions, the field starts at 0 and is editable. Non-erect or missing requisition types hide
 * the field and skip the request service's business-logic disable step.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request;

public class ScaffoldWidthControlLogic : IScaffoldWidthControlLogic
{
    private readonly IRequestStateService _requestStateService;
    private readonly IRequestLogicHelper _requestLogicHelper;
    private readonly IConstService _consts;
    private readonly IRequestService _requestService;
    private readonly IRequestFormControllerService _requestFormControllerService;
    private readonly IScaffoldService _scaffoldService;

    public ScaffoldWidthControlLogic(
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
    /// Selections are read from the request state service each time the callback runs, so the
    /// result tracks the current requisition type and scaffold.
    /// </summary>
    public NumericDto Update()
    {
        return _requestLogicHelper.Update(_requestStateService.ScaffoldWidthDto, (NumericDto targetDto) =>
        {
            DataPickerItemDto? requisitionTypeItem = _requestStateService.RequisitionTypeDto?.SelectedItem;
            DropDownItemDto? scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
            if (requisitionTypeItem != null && requisitionTypeItem.Id == _consts.RequisitionType.Erect)
            {
                if (scaffoldItemDto != null)
                {
                    // The full scaffold data is needed because AnyDimensionExistOnScaffold and the
                    // stored width both come from it.
                    ScaffoldDto scaffoldDto = _scaffoldService.GetFullScaffoldData(scaffoldItemDto.Id);
                    // For example, a scaffold with only a stored height still takes this branch,
                    // and the width is shown as 0 and locked.
                    if (_scaffoldService.AnyDimensionExistOnScaffold(scaffoldDto))
                    {
                        // When width is null but another dimension exists, Value is reset to 0 and
                        // the field is locked.
                        if (scaffoldDto.ScaffoldStateModel.Width != null)
                            targetDto.Value = decimal.ToDouble((decimal)scaffoldDto.ScaffoldStateModel.Width);
                        else
                            targetDto.Value = 0;
                        targetDto.IsEnabled = false;
                    }
                    else
                    {
                        // Without stored dimensions the width is user input, reset to 0.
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
                // Hidden fields carry 0 and are returned before the business-logic step.
                targetDto.Value = 0;
                targetDto.IsEnabled = false;
                targetDto.IsVisible = false;
                return targetDto;
            }
            // Runs only while the field is visible, and may lock it further for the current
            // request model.
            _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.ScaffoldWidthControl, _requestFormControllerService.RequestModel);
            return targetDto;
        });
    }
}
