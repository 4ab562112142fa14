/*
 * Sets the fixed-erection switch (toggled, enabled, visible) from the selected requisition type
 * and the selected scaffold's FixedErectionDate flag. Update passes the current switch DTO and a
 * lambda to the logic helper. The lambda reads the selections from the shared request state, finds
 * the scaffold in the app data's scaffold list, and sets the three flags. The switch is shown only
 * for an Erect requisition. Any other or missing requisition type hides it and returns early,
 * skipping the business-logic disable check that the visible paths end with.
 */
using System.Linq;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    public class FixedErectionControlLogic : IFixedErectionControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IConstService _constService;

        public FixedErectionControlLogic(
            IRequestStateService requestPageStateService,
            IRequestLogicHelper requestLogicHelper,
            IRequestFormControllerService requestFormControllerService,
            IConstService constService,
            IAppDataContainer data,
            IRequestService requestService)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _requestFormControllerService = requestFormControllerService;
            _constService = constService;
            _data = data;
            _requestService = requestService;
        }

        public SwitchDto Update()
        {
            var targetDto = _requestLogicHelper.Update(_requestStateService.FixedErectionDto, targetDto =>
            {
                // Null-conditional access makes a missing requisition or scaffold DTO count as no
                // selection rather than throwing.
                var requisitionItemDto = _requestStateService.RequisitionTypeDto?.SelectedItem;
                var scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;

                if (requisitionItemDto != null)
                {
                    if (requisitionItemDto.Id == _constService.RequisitionType.Erect)
                    {
                        if (scaffoldItemDto != null)
                        {
                            // Single throws if no scaffold, or more than one, has the selected Id.
                            var scaffold = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);

                            // The stored flag is a nullable bool: true locks the switch on, while
                            // false and null both leave it off and editable.
                            if (scaffold.FixedErectionDate.HasValue)
                            {
                                // A scaffold already marked as fixed erection keeps that marking:
                                // the switch shows on and cannot be turned off.
                                if (scaffold.FixedErectionDate.Value)
                                {
                                    targetDto.IsToggled = scaffold.FixedErectionDate.Value;
                                    targetDto.IsEnabled = false;
                                }
                                else
                                {
                                    targetDto.IsToggled = false;
                                    targetDto.IsEnabled = true;
                                }
                            }
                            else
                            {
                                targetDto.IsToggled = false;
                                targetDto.IsEnabled = true;
                            }

                            // Visible whenever the requisition is Erect, whatever the scaffold's
                            // stored flag.
                            targetDto.IsVisible = true;
                        }
                        else
                        {
                            // With no scaffold chosen, the switch starts off and the user can set
                            // it.
                            targetDto.IsToggled = false;
                            targetDto.IsEnabled = true;
                            targetDto.IsVisible = true;
                        }
                    }
                    else
                    {
                        // Non-Erect requisitions hide and clear the switch; the early return means
                        // DisableDueToBusinessLogic is not called for them.
                        targetDto.IsToggled = false;
                        targetDto.IsEnabled = false;
                        targetDto.IsVisible = false;
                        return targetDto;
                    }
                }
                else
                {
                    // A null requisition selection is treated the same as a non-Erect type.
                    targetDto.IsToggled = false;
                    targetDto.IsEnabled = false;
                    targetDto.IsVisible = false;
                    return targetDto;
                }

                // Reached only for Erect requisitions, after the flags above are set.
                _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.FixedErectionControl, _requestFormControllerService.RequestModel);
                return targetDto;
            });

            return targetDto;
        }
    }
}
