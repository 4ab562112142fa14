/*
 * Sets the label and visibility of the planned date picker on the request form according to the
 * requisition type. Update passes the PlannedDateDatePickerDto from the request state service and
 * a lambda to the logic helper's Update, and returns its result. Each known type gets its own
 * translated label. Only Erect makes the picker visible. Every other known type, or no type, hides
 * it and clears ForecastDismantleDateValue. DisableDueToBusinessLogic then runs on every path.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Services.Logic.Request
{
    public class PlannedDateControlLogic
        : IPlannedDateControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IConstService _constService;
        private readonly IRequestFormModelToDtoHelper _requestFormModelToDtoHelper;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly ITranslationService _translationService;

        public PlannedDateControlLogic(
            IRequestStateService requestPageStateService,
            IRequestLogicHelper requestLogicHelper,
            IAppDataContainer data,
            IConstService constService,
            IRequestFormModelToDtoHelper requestFormModelToDtoHelper,
            IRequestService requestService,
            IRequestFormControllerService requestFormControllerService,
            ITranslationService translationService)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _data = data;
            _constService = constService;
            _requestFormModelToDtoHelper = requestFormModelToDtoHelper;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
            _translationService = translationService;
        }

        public PlannedDateDatePickerDto Update()
        {
            var updateResult = _requestLogicHelper.Update(_requestStateService.PlannedDateDto,
                targetDto =>
                {
                    // Only the requisition type matters here; the scaffold selection is not read.
                    DataPickerItemDto requisitionType = _requestStateService.RequisitionTypeDto?.SelectedItem;

                    if (requisitionType != null)
                    {
                        // CompareOrdinal returning 0 means an exact, case-sensitive character
                        // match between the selected Id and the constant.
                        if (string.CompareOrdinal(requisitionType.Id, _constService.RequisitionType.Erect) == 0)
                        {
                            // Labels come from the translation service by group and key, so the
                            // text follows whatever that service returns for the key. The Erect
                            // branch leaves ForecastDismantleDateValue as it is.
                            targetDto.Label = _translationService.GetText("group:Mobile_Main;key:RequestPage_PlannedDateControl_Erect_Label");
                            targetDto.IsVisible = true;
                        }
                        else if (string.CompareOrdinal(requisitionType.Id, _constService.RequisitionType.Modification) == 0)
                        {
                            targetDto.Label = _translationService.GetText("group:Mobile_Main;key:RequestPage_PlannedDateControl_Modification_Label");
                            // Modification, Dismantle, AddOn and PartialDismantle each hide the
                            // picker and null the forecast value. They differ only in the label
                            // key.
                            targetDto.IsVisible = false;
                            targetDto.ForecastDismantleDateValue = null;
                        }
                        else if (string.CompareOrdinal(requisitionType.Id, _constService.RequisitionType.Dismantle) == 0)
                        {
                            targetDto.Label = _translationService.GetText("group:Mobile_Main;key:RequestPage_PlannedDateControl_Dismantle_Label");
                            targetDto.IsVisible = false;
                            targetDto.ForecastDismantleDateValue = null;
                        }
                        else if (string.CompareOrdinal(requisitionType.Id, _constService.RequisitionType.AddOn) == 0)
                        {
                            targetDto.Label = _translationService.GetText("group:Mobile_Main;key:RequestPage_PlannedDateControl_AddOn_Label");
                            targetDto.IsVisible = false;
                            targetDto.ForecastDismantleDateValue = null;
                        }
                        else if (string.CompareOrdinal(requisitionType.Id, _constService.RequisitionType.PartialDismantle) == 0)
                        {
                            targetDto.Label = _translationService.GetText("group:Mobile_Main;key:RequestPage_PlannedDateControl_PartialDismantle_Label");
                            targetDto.IsVisible = false;
                            targetDto.ForecastDismantleDateValue = null;
                        }
                    }
                    else
                    {
                        // No type selected uses a generic label key and hides the picker.
                        targetDto.Label = _translationService.GetText("group:Mobile_Main;key:RequestPage_PlannedDateControlLabel");
                        targetDto.IsVisible = false;
                        targetDto.ForecastDismantleDateValue = null;
                    }
                    // An Id that matches none of the five constants leaves the DTO's label,
                    // visibility and forecast value untouched and comes straight here. This call
                    // runs on every path with the planned date field id and the current request
                    // model.
                    _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.PlannedDateControl, _requestFormControllerService.RequestModel);
                    return targetDto;
                });

            return updateResult;
        }
    }
}
