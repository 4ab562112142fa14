/*
 * Computes the elevation numeric field of the request form from the selected requisition type and
 * scaffold. Unlike the other field logics here, which read cached scaffold models, it asks the
 * scaffold service for the full scaffold data and takes the elevation from its state model. Update
 * passes the current ElevationDto and a lambda to the request logic helper. The lambda sets Value,
 * IsEnabled and IsVisible, and applies the business-rule lock with the form controller's request
 * model only for erect requests.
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
    /// <summary>
    /// Sets the elevation for erect requests from the chosen scaffold; for all other
    /// types the field is hidden and zeroed.
    /// </summary>
    public class ElevationControlLogic
        : IElevationControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        /// <summary>
        /// The only source of scaffold data in this class; no app data container is injected.
        /// </summary>
        private readonly IScaffoldService _scaffoldService;

        public ElevationControlLogic(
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
            var updateResult = _requestLogicHelper.Update(_requestStateService.ElevationDto,
                targetDto =>
                {
                    DataPickerItemDto requisitionType = _requestStateService.RequisitionTypeDto?.SelectedItem;
                    // Only the selected item's Id is used, as the key for the scaffold service
                    // lookup.
                    DropDownItemDto scaffold = _requestStateService.ScaffoldDto?.SelectedItem;

                    if (requisitionType != null && requisitionType.Id == _consts.RequisitionType.Erect)
                    {
                        if (scaffold != null)
                        {
                            // Fetched again on every update of an erect request that has a
                            // scaffold selected.
                            var scaffoldDto = _scaffoldService.GetFullScaffoldData(scaffold.Id);
                            decimal? elevation = scaffoldDto.ScaffoldStateModel.Elevation;
                            // Zero counts as "not set": a stored 0 or null leaves the field at 0
                            // and editable, while any other value, e.g. 12.5, is shown as 12.5 and
                            // locked.
                            if (elevation != null
                                && elevation.Value != decimal.Zero)
                            {
                                // The numeric control holds a double, so the stored decimal is
                                // converted and may lose precision beyond double range.
                                targetDto.Value = decimal.ToDouble(elevation.Value);
                                targetDto.IsEnabled = false;
                            }
                            else
                            {
                                targetDto.Value = 0D;
                                targetDto.IsEnabled = true;
                            }

                            targetDto.IsVisible = true;
                        }
                        else
                        {
                            // An erect request with no scaffold is treated like a scaffold whose
                            // elevation is unset: 0, editable and visible.
                            targetDto.Value = 0D;
                            targetDto.IsEnabled = true;
                            targetDto.IsVisible = true;
                        }
                    }
                    else
                    {
                        // Any non-erect or missing type overwrites a previously entered value with
                        // 0 and hides the field.
                        targetDto.Value = 0D;
                        targetDto.IsEnabled = false;
                        targetDto.IsVisible = false;
                        return targetDto;
                    }
                    // Only reached for erect requests; other types returned earlier without the
                    // lock.
                    _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.ElevationControl, _requestFormControllerService.RequestModel);
                    return targetDto;
                });
            // The helper's return value is returned unchanged.
            return updateResult;
        }
    }
}
