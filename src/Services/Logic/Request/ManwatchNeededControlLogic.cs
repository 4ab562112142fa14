/*
 * Sets the man-watch-needed switch on the request form from the requisition type, the selected
 * scaffold and app-wide defaults. Update passes the switch DTO from the request state service and
 * a lambda to the logic helper's Update, and returns its result. For Erect, the switch starts from
 * DefaultsModel.ManWatchNeededForErectionAndDismantle. It is locked only when the scaffold's
 * stored ManWatchRequired value disagrees with that default. Every other case hides it.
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
    public class ManwatchNeededControlLogic
        : IManwatchNeededControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IScaffoldService _scaffoldService;

        public ManwatchNeededControlLogic(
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
            var updateResult = _requestLogicHelper.Update(_requestStateService.ManwatchNeededDto,
                targetDto =>
                {
                    DataPickerItemDto requisitionType = _requestStateService.RequisitionTypeDto?.SelectedItem;
                    DropDownItemDto scaffold = _requestStateService.ScaffoldDto?.SelectedItem;
                    // Defaults are read from the shared app data container on each call, so a
                    // change there shows on the next Update.
                    DefaultsModel defaults = _data.DefaultsModel;

                    if (requisitionType != null)
                    {
                        if (requisitionType.Id == _consts.RequisitionType.Erect)
                        {
                            if (scaffold != null)
                            {
                                var scaffoldDto = _scaffoldService.GetFullScaffoldData(scaffold.Id);
                                bool? manWatchNeedForErecting = scaffoldDto.ScaffoldStateModel.ManWatchRequired;
                                // Worked cases with the default set to true: scaffold false gives
                                // toggled off and locked, scaffold true gives toggled on and
                                // editable because it matches the default, and scaffold null gives
                                // toggled on and editable. The lock therefore appears only when
                                // the scaffold overrides the default.
                                if (manWatchNeedForErecting != null
                                    && defaults.ManWatchNeededForErectionAndDismantle
                                    != manWatchNeedForErecting.Value)
                                {
                                    targetDto.IsToggled = manWatchNeedForErecting.Value;
                                    targetDto.IsEnabled = false;
                                }
                                else
                                {
                                    targetDto.IsToggled = defaults.ManWatchNeededForErectionAndDismantle;
                                    targetDto.IsEnabled = true;
                                }

                                targetDto.IsVisible = true;
                            }
                            else
                            {
                                // Erect without a scaffold picked uses the default value, editable
                                // and visible.
                                targetDto.IsToggled = defaults.ManWatchNeededForErectionAndDismantle;
                                targetDto.IsEnabled = true;
                                targetDto.IsVisible = true;
                            }
                        }
                        else
                        {
                            // A type other than Erect hides and clears the switch. Returning here
                            // skips DisableDueToBusinessLogic.
                            targetDto.IsToggled = false;
                            targetDto.IsEnabled = false;
                            targetDto.IsVisible = false;
                            return targetDto;
                        }
                    }
                    else
                    {
                        // No type selected, including a null RequisitionTypeDto, is handled the
                        // same way as a non-Erect type.
                        targetDto.IsToggled = false;
                        targetDto.IsEnabled = false;
                        targetDto.IsVisible = false;
                        return targetDto;
                    }
                    // Reached only on the Erect paths. It receives the final toggle and enabled
                    // values and the current request model, so its decision is applied last.
                    _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.ManwatchNeededControl, _requestFormControllerService.RequestModel);
                    return targetDto;
                });

            return updateResult;
        }
    }
}
