/*
 * Drives the scaffold height numeric field through the logic helper's Update from the selected
 * requisition type and scaffold. The field is shown only for an Erect requisition. Otherwise it is
 * hidden, disabled and zeroed, and returned before the business-logic disable check. For Erect
 * with a scaffold, the full scaffold data from the scaffold service decides whether the field is
 * locked to the stored height or left editable at 0.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    public class ScaffoldHeightControlLogic : IScaffoldHeightControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IScaffoldService _scaffoldService;

        public ScaffoldHeightControlLogic(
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
            return _requestLogicHelper.Update<NumericDto>(_requestStateService.ScaffoldHeightDto, (NumericDto targetDto) =>
            {
                var requisitionTypeDto = _requestStateService.RequisitionTypeDto?.SelectedItem;
                var scaffoldDto = _requestStateService.ScaffoldDto?.SelectedItem;

                if (requisitionTypeDto != null && requisitionTypeDto.Id == _consts.RequisitionType.Erect)
                {
                    if (scaffoldDto != null)
                    {
                        // Only the selected item's Id is passed; the full data is needed to
                        // inspect dimensions and the state model's height.
                        ScaffoldDto fullScaffold = _scaffoldService.GetFullScaffoldData(scaffoldDto.Id);
                        if (_scaffoldService.AnyDimensionExistOnScaffold(fullScaffold))
                        {
                            // If dimensions exist but the height is null, the field is locked and
                            // the value is reset to 0.
                            if (fullScaffold.ScaffoldStateModel.Height.HasValue)
                            {
                                targetDto.Value = (double)fullScaffold.ScaffoldStateModel.Height.Value;
                            }
                            else
                            {
                                targetDto.Value = 0;
                            }
                            // Any recorded dimension locks the field, so the height comes from the
                            // scaffold rather than from the user.
                            targetDto.IsEnabled = false;
                        }
                        else
                        {
                            // A scaffold without dimensions leaves the height open for entry,
                            // starting from 0.
                            targetDto.Value = 0;
                            targetDto.IsEnabled = true;
                        }
                        targetDto.IsVisible = true;
                    }
                    else
                    {
                        // No scaffold chosen yet: the field is shown and editable at 0.
                        targetDto.Value = 0;
                        targetDto.IsEnabled = true;
                        targetDto.IsVisible = true;
                    }
                }
                else
                {
                    targetDto.Value = 0;
                    targetDto.IsEnabled = false;
                    targetDto.IsVisible = false;
                    // This early return skips DisableDueToBusinessLogic.
                    return targetDto;
                }

                // Reached only on the Erect paths, after Value, IsEnabled and IsVisible have all
                // been set.
                _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.ScaffoldHeightControl, _requestFormControllerService.RequestModel);
                return targetDto;
            });
        }
    }
}
