/*
 * Sets the equipment number entry's text and enabled state from the requisition type and the
 * selected scaffold in the request state service. As with the engineering switch, the work runs in
 * a lambda passed to the request logic helper with the current entry dto, and the helper's return
 * value is the result. Unlike that switch, no branch returns early: every path ends in
 * DisableDueToBusinessLogic.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.Interfaces.Consts;
using System.Linq;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Services.Logic.Request
{
    /// <summary>
    /// Sets the equipment number entry from the chosen scaffold; unlike the switch fields it is
    /// never hidden, only made read-only for non-erect requests.
    /// </summary>
    public class EquipmentNumberControlLogic
        : IEquipmentNumberControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IAppDataContainer _data;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;

        public EquipmentNumberControlLogic(
            IRequestStateService requestPageStateService,
            IRequestLogicHelper requestLogicHelper,
            IAppDataContainer appDataContainer,
            IConstService consts,
            IRequestService requestService,
            IRequestFormControllerService requestFormControllerService)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _data = appDataContainer;
            _consts = consts;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
        }

        public EntryDto Update()
        {
            var updateResult = _requestLogicHelper.Update(_requestStateService.EquipmentNumberDto,
                targetDto =>
                {
                    DataPickerItemDto requisitionType = _requestStateService.RequisitionTypeDto?.SelectedItem;
                    DropDownItemDto scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;

                    // A missing requisition type fails this test and takes the non-erect branch,
                    // where the entry stays read-only.
                    if (requisitionType != null && requisitionType.Id == _consts.RequisitionType.Erect)
                    {
                        if (scaffoldItemDto != null)
                        {
                            // Single throws if the selected scaffold id matches no cached
                            // scaffold, or matches more than one.
                            var scaffoldModel = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);
                            // For erect requests a stored equipment number is shown read-only; a
                            // null or empty one leaves the entry blank for the user to fill.
                            if (!string.IsNullOrEmpty(scaffoldModel.EquipmentNumber))
                            {
                                targetDto.Text = scaffoldModel.EquipmentNumber;
                                targetDto.IsEnabled = false;
                            }
                            else
                            {
                                targetDto.Text = string.Empty;
                                targetDto.IsEnabled = true;
                            }
                        }
                        else
                        {
                            // An erect request without a scaffold gives an empty, editable entry.
                            targetDto.Text = string.Empty;
                            targetDto.IsEnabled = true;
                        }
                    }
                    else
                    {
                        // A non-erect request with a scaffold shows the stored number exactly as
                        // it is, null included, since there is no empty check here. Without a
                        // scaffold the entry is blank. Both cases are read-only.
                        if (scaffoldItemDto != null)
                        {
                            var scaffoldModel = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);
                            targetDto.Text = scaffoldModel.EquipmentNumber;
                            targetDto.IsEnabled = false;
                        }
                        else
                        {
                            targetDto.Text = string.Empty;
                            targetDto.IsEnabled = false;
                        }
                    }
                    // Runs on every path, after Text and IsEnabled are set, with the field key and
                    // the form's request model.
                    _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.EquipmentNumberControl, _requestFormControllerService.RequestModel);
                    return targetDto;
                });

            return updateResult;
        }
    }
}
