/*
 * Applies only the business-logic disabling to the night shift switch. Update hands the SwitchDto
 * from the request state service to the logic helper's Update, with a lambda that calls
 * DisableDueToBusinessLogic for this field and the current request model and then returns the DTO.
 * The requisition type and scaffold selections play no part, so the switch keeps whatever toggle
 * and visibility it already has.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.Interfaces.Consts;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Services.Logic.Request
{
    public class NightShiftControlLogic
        : INightShiftControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IConstService _const;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;

        public NightShiftControlLogic(
            IRequestStateService requestPageStateService,
            IRequestLogicHelper requestLogicHelper,
            IAppDataContainer data,
            IConstService consts,
            IRequestService requestService,
            IRequestFormControllerService requestFormControllerService)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _data = data;
            _const = consts;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
        }

        public SwitchDto Update()
        {
            var updateResult = _requestLogicHelper.Update(_requestStateService.NightShiftDto,
                targetDto =>
                {
                    // RequestModel is read from the form controller service at call time, so each
                    // Update uses the latest request model.
                    _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.NightShiftControl, _requestFormControllerService.RequestModel);
                    return targetDto;
                });

            return updateResult;
        }
    }
}
