/*
 * Keeps the requisition picker read-only: each refresh passes its state DTO through the request
 * logic helper and sets IsEnabled to false, leaving items and selection untouched.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request;

public class RequisitionControlLogic : IRequisitionControlLogic
{
    private readonly IRequestStateService _requestStateService;
    private readonly IRequestLogicHelper _requestLogicHelper;

    public RequisitionControlLogic(IRequestStateService requestPageStateService, IRequestLogicHelper requestLogicHelper) 
    {
        this._requestStateService = requestPageStateService;
        this._requestLogicHelper = requestLogicHelper;
    }
    
    public DataPickerDto Update() 
    {
        return _requestLogicHelper.Update(_requestStateService.RequisitionDto, targetDto =>
        {
            // No condition applies, so the picker is disabled whatever the request holds.
            targetDto.IsEnabled = false;
            return targetDto;
        });
    }

}
