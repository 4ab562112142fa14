/*
 * Sets the number-of-legs number field on the request form. Update passes the NumericDto from the
 * request state service and a lambda to the logic helper's Update, and returns its result. Only
 * the Erect type shows the field. Once the selected scaffold has any dimension recorded, the field
 * shows the scaffold's stored leg count and is locked; before that it starts at 0 and is editable.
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
    public class NumberOfLegsControlLogic
        : INumberOfLegsControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IScaffoldService _scaffoldService;

        public NumberOfLegsControlLogic(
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
            var updateResult = _requestLogicHelper.Update(_requestStateService.NumberOfLegsDto,
                targetDto =>
                {
                    DataPickerItemDto requisitionType = _requestStateService.RequisitionTypeDto?.SelectedItem;
                    DropDownItemDto scaffold = _requestStateService.ScaffoldDto?.SelectedItem;

                    if (requisitionType != null && requisitionType.Id == _consts.RequisitionType.Erect)
                    {
                        if (scaffold != null)
                        {
                            // Loads the full scaffold data, which AnyDimensionExistOnScaffold then
                            // inspects to decide whether the leg count is already fixed.
                            var scaffoldDto = _scaffoldService.GetFullScaffoldData(scaffold.Id);
                            bool dimensionExist = _scaffoldService.AnyDimensionExistOnScaffold(scaffoldDto);
                            if (dimensionExist)
                            {
                                // Cast to decimal? so a null count stays null, and then the
                                // value is reset to 0.
                                decimal? numberOfLegs = (decimal?)scaffoldDto.ScaffoldStateModel.NoLegs;
                                if (numberOfLegs != null)
                                {
                                    // For example, a stored count of 4 becomes 4.0.
                                    targetDto.Value = decimal.ToDouble(numberOfLegs.Value);
                                }
                                else
                                {
                                    targetDto.Value = 0D;
                                }

                                // The field is locked whether or not a count was stored, so a
                                // scaffold with dimensions but no count shows a locked 0.
                                targetDto.IsEnabled = false;
                            }
                            else
                            {
                                // With no dimensions yet, the field shows 0 and is editable.
                                targetDto.Value = 0D;
                                targetDto.IsEnabled = true;
                            }
                            targetDto.IsVisible = true;
                        }
                        else
                        {
                            // Erect without a scaffold picked gives a visible, editable field at
                            // 0.
                            targetDto.Value = 0D;
                            targetDto.IsEnabled = true;
                            targetDto.IsVisible = true;
                        }
                    }
                    else
                    {
                        // Other types, or no type, hide the field at 0 and return early, skipping
                        // DisableDueToBusinessLogic.
                        targetDto.Value = 0D;
                        targetDto.IsEnabled = false;
                        targetDto.IsVisible = false;
                        return targetDto;
                    }
                    // Applied last on the visible paths, with this field's id and the current
                    // request model.
                    _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.NumberOfLegsControl, _requestFormControllerService.RequestModel);
                    return targetDto;
                });

            return updateResult;
        }
    }
}
