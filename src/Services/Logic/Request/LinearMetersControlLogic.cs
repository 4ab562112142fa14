/*
 * Computes the linear-meters value and its enabled and visible state from several inputs in the
 * shared request state: the requisition type, the selected scaffold, the legs and height fields,
 * and the manual-calculation switch. Update passes the current numeric DTO and a lambda to the
 * logic helper. For an Erect requisition, the value comes from the scaffold's stored linear meters
 * when the scaffold service reports stored dimensions. Otherwise it is legs times height, unless
 * manual calculation is on. The field is disabled in each branch and re-enabled afterwards only in
 * manual mode; other requisition types hide and zero it and return early.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    public class LinearMetersControlLogic : ILinearMetersControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IScaffoldService _scaffoldService;

        public LinearMetersControlLogic(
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

        public NumericDto Update()
        {
            var targetDto = _requestLogicHelper.Update(_requestStateService.LinearMetersDto, targetDto =>
            {
                var requisitionItemDto = _requestStateService.RequisitionTypeDto?.SelectedItem;
                var scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
                // Nullable: a missing DTO yields null, which calculateLinearMeters treats as no
                // value.
                var numberOfLegs = _requestStateService.NumberOfLegsDto?.Value;
                var scaffoldHeight = _requestStateService.ScaffoldHeightDto?.Value;
                // Manual mode counts as off when the switch DTO is missing; that switch is set by
                // ManualCalculationsLmControlLogic.
                var manual = _requestStateService.ManualCalculationsLmDto?.IsToggled ?? false;

                if (requisitionItemDto != null && requisitionItemDto.Id == _consts.RequisitionType.Erect)
                {
                    if (scaffoldItemDto != null)
                    {
                        var scaffoldFullModel = _scaffoldService.GetFullScaffoldData(scaffoldItemDto.Id);
                        // Decided by the scaffold service from the full scaffold data; when true,
                        // the value follows the scaffold rather than the legs and height inputs.
                        var dimensionExistOnScaffold = _scaffoldService.AnyDimensionExistOnScaffold(scaffoldFullModel);
                        var linearMetersOnScaffold = scaffoldFullModel.ScaffoldStateModel.LinearMeter;

                        // With stored dimensions the field is locked; a null stored value resets
                        // the value to 0.
                        if (dimensionExistOnScaffold)
                        {
                            if (linearMetersOnScaffold != null)
                            {
                                // The stored value is converted to double for the numeric DTO.
                                targetDto.Value = (double)linearMetersOnScaffold.Value;
                            }
                            else
                            {
                                targetDto.Value = 0;
                            }

                            targetDto.IsEnabled = false;
                        }
                        else
                        {
                            // In manual mode the current value is left untouched, so the user's
                            // entry survives the update.
                            if (!manual)
                            {
                                targetDto.Value = calculateLinearMeters(numberOfLegs, scaffoldHeight);
                            }
                            targetDto.IsEnabled = false;
                        }

                        targetDto.IsVisible = true;
                    }
                    else
                    {
                        if (!manual)
                        {
                            // Same calculation as the no-dimension branch; e.g. 4 legs and height
                            // 2.5 give 10.
                            targetDto.Value = calculateLinearMeters(numberOfLegs, scaffoldHeight);
                        }
                        targetDto.IsEnabled = false;
                        targetDto.IsVisible = true;
                    }
                }
                else
                {
                    // Non-Erect or missing requisition: reset to 0, hide, and skip the later
                    // manual-mode and business-logic steps.
                    targetDto.Value = 0;
                    targetDto.IsEnabled = false;
                    targetDto.IsVisible = false;
                    return targetDto;
                }

                // Runs after both visible branches, so a toggled manual switch enables the field
                // even where stored dimensions set it read-only above.
                if (manual)
                {
                    targetDto.IsEnabled = true;
                }

                // Called last, so the manual-mode step does not change its result.
                _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.LinearMetersControl, _requestFormControllerService.RequestModel);
                return targetDto;
            });

            return targetDto;
        }

        /// <summary>
        /// Returns legs times height, or 0 when either input is null; e.g. 3 legs and no height
        /// give 0.
        /// </summary>
        private double calculateLinearMeters(double? numberOfLegs, double? height)
        {
            if (numberOfLegs.HasValue && height.HasValue)
            {
                return numberOfLegs.Value * height.Value;
            }

            return 0;
        }
    }
}
