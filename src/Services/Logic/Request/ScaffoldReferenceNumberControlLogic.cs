/*
 * Sets the text and editability of the scaffold reference number field from the requisition type
 * and the selected scaffold. The callback given to the logic helper finds the scaffold in the app
 * data container's scaffold models. For an erect requisition, a scaffold that already has a
 * reference number shows it locked. Otherwise the field is empty and editable. With any other
 * requisition type, or none, the field is read-only and filled from the selected scaffold if there
 * is one. The request service's business-logic disable step follows every branch.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;
using System.Linq;

namespace ZalreTia.Services.Logic.Request;

public class ScaffoldReferenceNumberControlLogic : IScaffoldReferenceNumberControlLogic
{
    private readonly IRequestStateService _requestStateService;
    private readonly IRequestLogicHelper _requestLogicHelper;
    private readonly IAppDataContainer _data;
    private readonly IConstService _consts;
    private readonly IRequestService _requestService;
    private readonly IRequestFormControllerService _requestFormControllerService;

    public ScaffoldReferenceNumberControlLogic(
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

    public EntryDto Update()
    {
        return _requestLogicHelper.Update(_requestStateService.ScaffoldReferenceNumberDto, (EntryDto targetDto) =>
        {
            DataPickerItemDto? requisitionTypeItem = _requestStateService.RequisitionTypeDto?.SelectedItem;
            DropDownItemDto? scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
            if (requisitionTypeItem != null && requisitionTypeItem.Id == _consts.RequisitionType.Erect)
            {
                if (scaffoldItemDto != null)
                {
                    // Single throws unless exactly one scaffold model carries the selected Id.
                    var scaffoldModel = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);
                    // A null or empty stored number counts as missing, so the user may type one.
                    if (!string.IsNullOrEmpty(scaffoldModel.ScaffoldReferenceNumber))
                    {
                        targetDto.Text = scaffoldModel.ScaffoldReferenceNumber;
                        targetDto.IsEnabled = false;
                    }
                    else
                    {
                        // Clears any text left over from an earlier selection before the field is
                        // opened for input.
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
                // Outside erect requisitions the stored number is copied as it is, even when null
                // or empty, and stays read-only.
                var scaffoldModel = _data.ScaffoldModels.Single(x => x.Id == scaffoldItemDto.Id);
                targetDto.Text = scaffoldModel.ScaffoldReferenceNumber;
                targetDto.IsEnabled = false;
            }
            else
            {
                targetDto.Text = string.Empty;
                targetDto.IsEnabled = false;
            }
            // There is no early return in this callback, so this step runs for each branch,
            // including the read-only ones.
            _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.ScaffoldReferenceNumberControl, _requestFormControllerService.RequestModel);
            return targetDto;
        });
    }
}
