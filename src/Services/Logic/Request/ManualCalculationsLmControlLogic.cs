/*
 * Sets the manual linear-meters calculation switch from the requisition type and the selected
 * scaffold's stored data. Update passes the current switch DTO and a lambda to the logic helper.
 * The lambda reads selections from the shared request state. For a chosen scaffold, it fetches
 * full data and asks the scaffold service whether any dimension is stored. Only an Erect
 * requisition shows the switch; other types hide and clear it and return before the business-logic
 * disable check. LinearMetersControlLogic reads this switch's IsToggled, so its result depends on
 * this DTO's state at the time it runs.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    public class ManualCalculationsLmControlLogic : IManualCalculationsLmControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IScaffoldService _scaffoldService;

        public ManualCalculationsLmControlLogic(
            IRequestStateService requestPageStateService,
            IRequestLogicHelper requestLogicHelper,
            IRequestService requestService,
            IRequestFormControllerService requestFormControllerService,
            IConstService consts,
            IScaffoldService scaffoldService)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
            _consts = consts;
            _scaffoldService = scaffoldService;
        }

        public SwitchDto Update()
        {
            var targetDto = _requestLogicHelper.Update(_requestStateService.ManualCalculationsLmDto, targetDto =>
            {
                // Null-conditional access lets a missing requisition or scaffold DTO count as no
                // selection.
                var requisitionItemDto = _requestStateService.RequisitionTypeDto?.SelectedItem;
                var scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;

                if (requisitionItemDto != null && requisitionItemDto.Id == _consts.RequisitionType.Erect)
                {
                    if (scaffoldItemDto != null)
                    {
                        var fullScaffoldDataDto = _scaffoldService.GetFullScaffoldData(scaffoldItemDto.Id);
                        var dimensionExistOnScaffold = _scaffoldService.AnyDimensionExistOnScaffold(fullScaffoldDataDto);
                        // ScaffoldStateModel is read without a null check, so this path needs it
                        // to be present.
                        var linearMeterManualOnScaffold = fullScaffoldDataDto.ScaffoldStateModel.LinearMeterManual;

                        // Stored dimensions lock the switch to the scaffold's own setting.
                        if (dimensionExistOnScaffold)
                        {
                            // A null stored flag leaves IsToggled as it was before this update.
                            if (linearMeterManualOnScaffold != null)
                            {
                                targetDto.IsToggled = linearMeterManualOnScaffold.Value;
                            }

                            targetDto.IsEnabled = false;
                        }
                        else
                        {
                            // No stored dimensions: reset to off and let the user turn manual
                            // calculation on.
                            targetDto.IsToggled = false;
                            targetDto.IsEnabled = true;
                        }

                        targetDto.IsVisible = true;
                    }
                    else
                    {
                        // No scaffold chosen: the switch starts off and stays editable.
                        targetDto.IsToggled = false;
                        targetDto.IsEnabled = true;
                        targetDto.IsVisible = true;
                    }
                }
                else
                {
                    // Non-Erect or missing requisition: hide and clear the switch, and skip
                    // DisableDueToBusinessLogic by returning early.
                    targetDto.IsToggled = false;
                    targetDto.IsEnabled = false;
                    targetDto.IsVisible = false;
                    return targetDto;
                }

                // Applied only on the Erect paths, after the switch state is set.
                _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.ManualCalculationsLmControl, _requestFormControllerService.RequestModel);
                return targetDto;
            });

            return targetDto;
        }
    }
}
