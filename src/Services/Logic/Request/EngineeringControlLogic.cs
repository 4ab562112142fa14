/*
 * Works out whether the engineering switch is visible, enabled and toggled, using the requisition
 * type and the selected scaffold held in the request state service. The flags are set inside a
 * lambda that is passed, with the current engineering dto, to the request logic helper, and
 * whatever the helper returns becomes the result. Only erect requests show the switch. Every other
 * case hides it and returns before the business-logic check runs.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;
using System.Linq;

namespace ZalreTia.Services.Logic.Request
{
    /// <summary>
    /// Drives the engineering switch from the scaffold's structural calculation flag; the scaffold's
    /// value overrides the app default only where the two differ.
    /// </summary>
    public class EngineeringControlLogic : IEngineeringControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;

        public EngineeringControlLogic(
            IRequestStateService requestPageStateService,
            IRequestLogicHelper requestLogicHelper,
            IRequestService requestService,
            IRequestFormControllerService requestFormControllerService,
            IAppDataContainer data,
            IConstService consts)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
            _data = data;
            _consts = consts;
        }

        public SwitchDto Update()
        {
            // The lambda reads the selections again on each call, so Update reflects the
            // requisition type and scaffold selected at that moment.
            var targetDto = _requestLogicHelper.Update(_requestStateService.EngineeringDto, targetDto =>
            {
                var requisitionItemDto = _requestStateService.RequisitionTypeDto?.SelectedItem;
                var scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
                var defaultsModel = _data.DefaultsModel;

                // If no requisition type is chosen, the switch is treated as for a non-erect
                // request: hidden, off and disabled.
                if (requisitionItemDto != null)
                {
                    if (requisitionItemDto.Id == _consts.RequisitionType.Erect)
                    {
                        if (scaffoldItemDto != null)
                        {
                            // The flag lives on the cached scaffold itself. Single throws if the
                            // selected id matches no cached scaffold or more than one.
                            var scaffold = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);
                            var existOnScaffold = scaffold.StructuralCalculation;

                            // Example: the defaults say true and the scaffold stores false, so the
                            // switch shows off and locked. If the scaffold also stores true, or
                            // stores null, the else branch shows the default and leaves it
                            // editable.
                            if (existOnScaffold != null && defaultsModel.StructuralCalculation != existOnScaffold.Value)
                            {
                                targetDto.IsToggled = existOnScaffold.Value;
                                targetDto.IsEnabled = false;
                            }
                            else
                            {
                                targetDto.IsToggled = defaultsModel.StructuralCalculation;
                                targetDto.IsEnabled = true;
                            }

                            targetDto.IsVisible = true;
                        }
                        else
                        {
                            // An erect request with no scaffold picked yet falls back to the app
                            // default, and the user can change it.
                            targetDto.IsToggled = defaultsModel.StructuralCalculation;
                            targetDto.IsEnabled = true;
                            targetDto.IsVisible = true;
                        }
                    }
                    else
                    {
                        targetDto.IsToggled = false;
                        targetDto.IsEnabled = false;
                        targetDto.IsVisible = false;
                        // Returning here skips DisableDueToBusinessLogic, so a hidden switch is
                        // never passed to it.
                        return targetDto;
                    }
                }
                else
                {
                    targetDto.IsToggled = false;
                    targetDto.IsEnabled = false;
                    targetDto.IsVisible = false;
                    return targetDto;
                }

                // Reached only for erect requests, after the scaffold or default rules have set
                // the flags. It receives the field key and the form's current request model.
                _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.EngineeringControl, _requestFormControllerService.RequestModel);
                return targetDto;
            });

            return targetDto;
        }
    }
}
