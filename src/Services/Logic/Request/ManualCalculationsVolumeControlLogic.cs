/*
 * Decides the state of the manual volume calculation switch on the request form from the selected
 * requisition type and scaffold. Update passes the switch DTO held by the request state service to
 * the logic helper's Update, together with a lambda that sets IsToggled, IsEnabled and IsVisible,
 * and returns whatever the helper returns. Only the Erect type shows the switch. Whether the
 * switch is locked depends on whether the selected scaffold already has any dimension recorded.
 */
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Services.Logic.Request
{
    public class ManualCalculationsVolumeControlLogic
        : IManualCalculationsVolumeControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IScaffoldService _scaffoldService;

        public ManualCalculationsVolumeControlLogic(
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
            var updateResult = _requestLogicHelper.Update(_requestStateService.ManualCalculationsVolumeDto,
                targetDto =>
                {
                    // The null-conditional reads treat a missing picker DTO and an empty selection
                    // alike. Either one yields null, and a null type falls to the hidden branch
                    // below.
                    DataPickerItemDto requisitionType = _requestStateService.RequisitionTypeDto?.SelectedItem;
                    DropDownItemDto scaffold = _requestStateService.ScaffoldDto?.SelectedItem;

                    if (requisitionType != null && requisitionType.Id == _consts.RequisitionType.Erect)
                    {
                        if (scaffold != null)
                        {
                            ScaffoldDto scaffoldDto = _scaffoldService.GetFullScaffoldData(scaffold.Id);
                            // The full scaffold data fetched by Id is what
                            // AnyDimensionExistOnScaffold inspects. Its result decides between the
                            // locked and editable branches.
                            bool dimensionExist = _scaffoldService.AnyDimensionExistOnScaffold(scaffoldDto);
                            if (dimensionExist)
                            {
                                // With dimensions present, the switch mirrors the scaffold's
                                // stored VolumeManual and is locked. A null VolumeManual leaves
                                // IsToggled at whatever value the DTO already held, but the switch
                                // is still locked.
                                bool? manualControlModels = scaffoldDto.ScaffoldStateModel.VolumeManual;
                                if (manualControlModels != null)
                                {
                                    targetDto.IsToggled = manualControlModels.Value;
                                }
                                
                                targetDto.IsEnabled = false;
                            }
                            else
                            {
                                // With no dimensions yet, the user chooses, starting from off.
                                targetDto.IsToggled = false;
                                targetDto.IsEnabled = true;
                            }
                            targetDto.IsVisible = true;
                        }
                        else
                        {
                            // Erect without a scaffold picked gives a visible, editable switch
                            // that starts off.
                            targetDto.IsToggled = false;
                            targetDto.IsEnabled = true;
                            targetDto.IsVisible = true;
                        }
                    }
                    else
                    {
                        // Any other type, or no type, hides and clears the switch and returns
                        // early. That means DisableDueToBusinessLogic is never consulted for a
                        // hidden switch.
                        targetDto.IsToggled = false;
                        targetDto.IsEnabled = false;
                        targetDto.IsVisible = false;
                        return targetDto;
                    }
                    // This runs last on every visible path, after the branch values are set, with
                    // this control's field id and the current request model. Nothing above can
                    // overwrite what it decides.
                    _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.ManualCalculationsVolumeControl, _requestFormControllerService.RequestModel);
                    return targetDto;
                });

            return updateResult;
        }
    }
}
