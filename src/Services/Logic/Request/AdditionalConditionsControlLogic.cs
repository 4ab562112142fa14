/*
 * Builds the additional-conditions multi-switch for the request form from the shared request
 * state. Inside the helper's Update callback it fills the choices with jobsite conditions. It then
 * copies the selected scaffold's conditions for the scaffold's current phase into the selection.
 * Whether the user may edit them is decided from the requisition type and that selection. It reads
 * ScaffoldDto and RequisitionTypeDto from IRequestStateService, so those should be current before
 * Update runs, and the business-logic disable step runs last.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request
{
    public class AdditionalConditionsControlLogic : IAdditionalConditionsControlLogic
    {
        private readonly IRequestStateService _requestStateService;
        private readonly IRequestLogicHelper _requestLogicHelper;
        private readonly IRequestService _requestService;
        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IAppDataContainer _data;
        private readonly IScaffoldService _scaffoldService;
        private readonly IRequestFormModelToDtoHelper _requestFormModelToDtoHelper;
        private readonly IConstService _consts;

        public AdditionalConditionsControlLogic(IRequestStateService requestPageStateService, IRequestLogicHelper requestLogicHelper, IRequestService requestService, IRequestFormControllerService requestFormControllerService, IRequestFormModelToDtoHelper requestFormModelToDtoHelper, IConstService consts, IAppDataContainer data, IScaffoldService scaffoldService)
        {
            _requestStateService = requestPageStateService;
            _requestLogicHelper = requestLogicHelper;
            _requestService = requestService;
            _requestFormControllerService = requestFormControllerService;
            _requestFormModelToDtoHelper = requestFormModelToDtoHelper;
            _consts = consts;
            _data = data;
            _scaffoldService = scaffoldService;
        }

        public MultiSwitchDto Update()
        {
            return _requestLogicHelper.Update(_requestStateService.AdditionalConditionsDto, targetDto =>
            {
                // Only active, non-deleted jobsite conditions are offered as choices. The
                // selection below looks conditions up in the unfiltered list, so it may hold an
                // item that is absent from ItemsSource.
                targetDto.ItemsSource = _data.JobsiteAdditionalConditionModels
                    .Where(x => x.IsDeleted == false && x.IsActive)
                    .Select(x => _requestFormModelToDtoHelper.CreateMultiSwitchItemDto(x)).ToList();

                var requisitionTypeSelected = _requestStateService.RequisitionTypeDto?.SelectedItem;
                var scaffoldSelected = _requestStateService.ScaffoldDto?.SelectedItem;
                if (scaffoldSelected != null)
                {
                    // Only conditions recorded for the scaffold's current phase count, and
                    // conditions from other phases are ignored. Single throws unless each
                    // referenced jobsite condition id matches exactly one model.
                    var scaffoldData = _scaffoldService.GetFullScaffoldData(scaffoldSelected.Id);
                    var selectedOnes = _data.ScaffoldAdditionalConditionModels
                        .Where(x => x.ScaffoldId == scaffoldSelected.Id &&
                                    x.ScaffoldPhaseId == scaffoldData.ScaffoldStateModel.ScaffoldPhaseId)
                        .Select(scaffoldAdditionalCondition => _requestFormModelToDtoHelper.CreateMultiSwitchItemDto(
                            _data.JobsiteAdditionalConditionModels.Single(x =>
                                x.Id == scaffoldAdditionalCondition.JobsiteAdditionalConditionId))).ToList();
                    targetDto.SelectedItems = selectedOnes;
                    // The control is editable only for an Erect requisition on a scaffold that has
                    // no conditions yet. For example, Erect with 0 conditions gives enabled, Erect
                    // with 2 gives disabled with those 2 shown, and any other type or no type
                    // gives disabled.
                    if (requisitionTypeSelected?.Id == _consts.RequisitionType.Erect && selectedOnes.Count == 0)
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
                    // Without a scaffold nothing is preselected, and the control unlocks as soon
                    // as any requisition type is chosen.
                    targetDto.SelectedItems = [];
                    targetDto.IsEnabled = requisitionTypeSelected != null;
                }
                
                _requestService.DisableDueToBusinessLogic(targetDto,
                    RequestFormDatabaseField.AdditionalConditionsControl,
                    _requestFormControllerService.RequestModel);
                return targetDto;
            });
        }
    }
}
