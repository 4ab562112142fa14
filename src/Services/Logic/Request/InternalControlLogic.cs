/*
 * Sets the internal switch from the selected requisition type, the scaffold's stored internal flag
 * and the app defaults, following the same steps as the hoarding switch. Update passes the current
 * switch DTO and a lambda to the logic helper. The lambda reads selections from the shared request
 * state, loads full scaffold data through the scaffold service, and decides whether the stored
 * value overrides the default. The switch is visible only for an Erect requisition; any other or
 * missing type hides and clears it and returns before the business-logic disable check.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    public class InternalControlLogic : IInternalControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IScaffoldService _scaffoldService;

        public InternalControlLogic(
            IRequestStateService requestPageStateService,
            IRequestLogicHelper requestLogicHelper,
            IRequestService requestService,
            IRequestFormControllerService requestFormControllerService,
            IAppDataContainer data,
            IConstService consts,
            IScaffoldService scaffoldService)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
            _data = data;
            _consts = consts;
            _scaffoldService = scaffoldService;
        }

        public SwitchDto Update()
        {
            var targetDto = _requestLogicHelper.Update(_requestStateService.InternalDto, targetDto =>
            {
                // Null-conditional access lets a missing requisition or scaffold DTO count as no
                // selection.
                var requisitionItemDto = _requestStateService.RequisitionTypeDto?.SelectedItem;
                var scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
                // Supplies the default Internal value that the switch falls back to.
                var defaultsModel = _data.DefaultsModel;

                if (requisitionItemDto != null)
                {
                    if (requisitionItemDto.Id == _consts.RequisitionType.Erect)
                    {
                        if (scaffoldItemDto != null)
                        {
                            // ScaffoldStateModel on the returned data is read without a null
                            // check, so this path needs it to be present.
                            var fullScaffoldDataDto = _scaffoldService.GetFullScaffoldData(scaffoldItemDto.Id);
                            var existOnScaffold = fullScaffoldDataDto.ScaffoldStateModel.Internal;

                            // A stored value locks the switch only when it differs from the
                            // default. E.g. default true and stored false give toggled false and
                            // disabled; stored true or null give toggled true and editable.
                            if (existOnScaffold != null && defaultsModel.Internal != existOnScaffold.Value)
                            {
                                targetDto.IsToggled = existOnScaffold.Value;
                                targetDto.IsEnabled = false;
                            }
                            else
                            {
                                targetDto.IsToggled = defaultsModel.Internal;
                                targetDto.IsEnabled = true;
                            }

                            // Visible on every Erect path that has a scaffold.
                            targetDto.IsVisible = true;
                        }
                        else
                        {
                            // With no scaffold, the default applies and the user may change it.
                            targetDto.IsToggled = defaultsModel.Internal;
                            targetDto.IsEnabled = true;
                            targetDto.IsVisible = true;
                        }
                    }
                    else
                    {
                        // Non-Erect requisitions hide and clear the switch and return before
                        // DisableDueToBusinessLogic.
                        targetDto.IsToggled = false;
                        targetDto.IsEnabled = false;
                        targetDto.IsVisible = false;
                        return targetDto;
                    }
                }
                else
                {
                    // No requisition selected is handled like a non-Erect type.
                    targetDto.IsToggled = false;
                    targetDto.IsEnabled = false;
                    targetDto.IsVisible = false;
                    return targetDto;
                }

                // Only the Erect paths reach this call, after the branch flags are set.
                _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.InternalControl, _requestFormControllerService.RequestModel);
                return targetDto;
            });

            return targetDto;
        }
    }
}
