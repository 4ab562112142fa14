/*
 * Builds the safety equipment multi-switch through the logic helper's Update, reading the scaffold
 * and requisition type selections from the request state service. All non-deleted equipment is
 * offered. When a scaffold is picked, the equipment already linked to it becomes the selection. In
 * that case the control is editable only for an Erect requisition on a scaffold that has no
 * equipment yet. Without a scaffold, the control is editable as soon as any requisition type is
 * chosen.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    public class SafetyEquipmentControlLogic : ISafetyEquipmentControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IAppDataContainer _data;
        private readonly IRequestFormModelToDtoHelper _requestFormModelToDtoHelper;
        private readonly IConstService _consts;

        public SafetyEquipmentControlLogic(
            IRequestStateService requestPageStateService,
            IRequestLogicHelper requestLogicHelper,
            IRequestService requestService, 
            IRequestFormControllerService requestFormControllerService,
            IRequestFormModelToDtoHelper requestFormModelToDtoHelper,
            IConstService consts,
            IAppDataContainer data)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
            _requestFormModelToDtoHelper = requestFormModelToDtoHelper;
            _consts = consts;
            _data = data;
        }

        public MultiSwitchDto Update()
        {
            return _requestLogicHelper.Update<MultiSwitchDto>(_requestStateService.SafetyEquipmentDto, (MultiSwitchDto targetDto) =>
            {
                // The offered list is rebuilt from scratch on each update and leaves out deleted
                // equipment.
                targetDto.ItemsSource = _data.EquipmentModels.Where(x => !x.IsDeleted)
                    .Select(x => _requestFormModelToDtoHelper.CreateMultiSwitchItemDto(x)).ToList();

                var requisitionItemDto = _requestStateService.RequisitionTypeDto?.SelectedItem;
                var scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;

                if (scaffoldItemDto != null)
                {
                    // Each scaffold equipment link must match exactly one equipment row, since
                    // Single throws on none or several. This lookup does not skip deleted
                    // equipment, so a selected item can be absent from ItemsSource.
                    var selectedItemsSource = _data.ScaffoldEquipmentModels.Where(x => x.ScaffoldId == scaffoldItemDto.Id)
                        .Select(scaffoldEquipment => _requestFormModelToDtoHelper.CreateMultiSwitchItemDto
                        (_data.EquipmentModels.Single(equipment => equipment.Id == scaffoldEquipment.EquipmentId))).ToList();

                    targetDto.SelectedItems = selectedItemsSource;

                    // Example: Erect with no linked equipment enables the control; Erect with one
                    // linked item, or any other type, or no type, disables it.
                    if (requisitionItemDto?.Id == _consts.RequisitionType.Erect && selectedItemsSource.Count == 0)
                    {
                        targetDto.IsEnabled = true;
                    }
                    else
                    {
                        targetDto.IsEnabled = false;
                    }
                }
                else
                {
                    // SelectedItems is not touched in this branch, so whatever the DTO already
                    // held stays selected.
                    targetDto.IsEnabled = requisitionItemDto != null;
                }

                _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.SafetyEquipmentControl, _requestFormControllerService.RequestModel);
                return targetDto;
            });
        }
    }
}
