/*
 * Fills the special building instructions editor from the selected scaffold and decides whether
 * the user may edit it. The callback handed to the logic helper looks the scaffold up in the app
 * data container's scaffold models by the selected item's Id. For an erect requisition, existing
 * instructions are shown locked. Missing instructions, or no scaffold, give an empty editable
 * field. With other requisition types, or none, the editor is read-only: it shows the scaffold's
 * stored text when a scaffold is selected and is empty otherwise. Every branch ends in the request
 * service's business-logic disable step.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;
using System.Linq;

namespace ZalreTia.Services.Logic.Request;

public class SpecialBuildingInstructionsControlLogic : ISpecialBuildingInstructionsControlLogic
{
    private readonly IRequestStateService _requestStateService;
    private readonly IRequestLogicHelper _requestLogicHelper;
    private readonly IAppDataContainer _data;
    private readonly IConstService _consts;
    private readonly IRequestService _requestService;
    private readonly IRequestFormControllerService _requestFormControllerService;

    public SpecialBuildingInstructionsControlLogic(
        IRequestStateService requestPageStateService,
        IRequestLogicHelper requestLogicHelper,
        IAppDataContainer appDataContainer,
        IConstService consts,
        IRequestService requestService,
        IRequestFormControllerService requestFormControllerService
    )
    {
        _requestStateService = requestPageStateService;
        _requestLogicHelper = requestLogicHelper;
        _data = appDataContainer;
        _consts = consts;
        _requestService = requestService;
        _requestFormControllerService = requestFormControllerService;
    }

    public MultilineEditorDto Update()
    {
        return _requestLogicHelper.Update(_requestStateService.SpecialBuildingInstructionsDto, (MultilineEditorDto targetDto) =>
        {
            DataPickerItemDto? requisitionTypeItem = _requestStateService.RequisitionTypeDto?.SelectedItem;
            DropDownItemDto? scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
            if (requisitionTypeItem != null && requisitionTypeItem.Id == _consts.RequisitionType.Erect)
            {
                if (scaffoldItemDto != null)
                {
                    // Single throws if no scaffold model, or more than one, matches the selected
                    // Id.
                    var scaffoldModel = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);
                    // A null or empty stored text is treated as absent, so the user may write
                    // instructions.
                    if (!string.IsNullOrEmpty(scaffoldModel.SpecialBuildingInstructions))
                    {
                        targetDto.Text = scaffoldModel.SpecialBuildingInstructions;
                        targetDto.IsEnabled = false;
                    }
                    else
                    {
                        // Clears text left from an earlier scaffold before the editor is unlocked.
                        targetDto.Text = string.Empty;
                        targetDto.IsEnabled = true;
                    }
                }
                else
                {
                    targetDto.Text = string.Empty;
                    targetDto.IsEnabled = true;
                }
            }
            else if (scaffoldItemDto != null)
            {
                // The stored text is copied without an emptiness check, so a null value passes
                // straight into the DTO.
                var scaffoldModel = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);
                targetDto.Text = scaffoldModel.SpecialBuildingInstructions;
                targetDto.IsEnabled = false;
            }
            else
            {
                // With no scaffold and no erect requisition, there is nothing to show or edit.
                targetDto.Text = string.Empty;
                targetDto.IsEnabled = false;
            }
            // No branch returns early here, so this step always decides the final disabled state.
            _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.SpecialBuildingInstructionsControl, _requestFormControllerService.RequestModel);
            return targetDto;
        });
    }
}
