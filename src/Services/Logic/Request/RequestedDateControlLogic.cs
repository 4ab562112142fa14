/*
 * Refreshes the requested-date picker through the request logic helper. It sets the earliest
 * allowed date from the current request model and marks the field invalid when validation reports
 * the date falls before that minimum. Business-rule disabling is applied last.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request;

public class RequestedDateControlLogic : IRequestedDateControlLogic
{
    private readonly IRequestStateService _requestStateService;
    private readonly IRequestLogicHelper _requestLogicHelper;
    private readonly IRequestService _requestService;
    private readonly IRequestFormControllerService _requestFormControllerService;

    public RequestedDateControlLogic(IRequestStateService requestPageStateService, IRequestLogicHelper requestLogicHelper, IRequestService requestService, IRequestFormControllerService requestFormControllerService)
    {
        _requestStateService = requestPageStateService;
        _requestLogicHelper = requestLogicHelper;
        _requestService = requestService;
        _requestFormControllerService = requestFormControllerService;
    }

    public DatePickerDto Update()
    {
        return _requestLogicHelper.Update<DatePickerDto>(_requestStateService.RequestedDateDto, targetDto =>
        {
            targetDto.MinimumDate = _requestService.CalculateMinimumRequestedDate(_requestFormControllerService.RequestModel);
    
            // Validation covers the whole request model, but only the before-minimum error affects
            // this field. Any other error leaves IsValid true.
            var validationErrors = _requestService.Validate(_requestFormControllerService.RequestModel);
            targetDto.IsValid = !validationErrors.Contains(RequestError.RequestedDateIsBeforeMinimumDate);
    
            _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.RequestedDateControl, _requestFormControllerService.RequestModel);
    
            return targetDto;
        });
    }
}
