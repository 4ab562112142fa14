/*
 * Sets the volume field of a request form from the selected requisition type and scaffold, the
 * dimension fields and the manual-calculation toggle. In erect requisitions, a scaffold with
 * stored dimensions supplies its stored volume. Without one, the volume is computed from the
 * length, width and height DTOs in the request state service. When the toggle is on, the current
 * Value is left as it is and the field is unlocked. Non-erect or missing requisition types zero
 * and hide the field and skip the request service's business-logic disable step. The dimension
 * values are read at call time, so the computed volume reflects whatever those fields hold when
 * Update runs.
 */
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Services.Logic.Request;

public class VolumeControlLogic : IVolumeControlLogic
{
    private readonly IRequestStateService _requestStateService;
    private readonly IRequestLogicHelper _requestLogicHelper;
    private readonly IConstService _consts;
    private readonly IRequestService _requestService;
    private readonly IRequestFormControllerService _requestFormControllerService;
    private readonly IScaffoldService _scaffoldService;

    public VolumeControlLogic(
        IRequestStateService requestPageStateService,
        IRequestLogicHelper requestLogicHelper,
        IRequestService requestService,
        IRequestFormControllerService requestFormControllerService,
        IConstService consts,
        IScaffoldService scaffoldService
    )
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
        return _requestLogicHelper.Update(_requestStateService.VolumeDto, (NumericDto targetDto) =>
        {
            DataPickerItemDto? requisitionTypeItem = _requestStateService.RequisitionTypeDto?.SelectedItem;
            DropDownItemDto? scaffoldItemDto = _requestStateService.ScaffoldDto?.SelectedItem;
            // Null when the length DTO is absent, which makes calculateVolume return 0.
            double? lenght = _requestStateService.ScaffoldLenghtDto?.Value;
            double? width = _requestStateService.ScaffoldWidthDto?.Value;
            double? height = _requestStateService.ScaffoldHeightDto?.Value;
            // A missing toggle DTO counts as off.
            bool manualVolume = _requestStateService.ManualCalculationsVolumeDto?.IsToggled ?? false;
            if (requisitionTypeItem != null && requisitionTypeItem.Id == _consts.RequisitionType.Erect)
            {
                if (scaffoldItemDto != null)
                {
                    ScaffoldDto scaffoldDto = _scaffoldService.GetFullScaffoldData(scaffoldItemDto.Id);
                    // Stored dimensions mean the saved volume wins over any computation.
                    if(_scaffoldService.AnyDimensionExistOnScaffold(scaffoldDto))
                    {
                        // A null stored volume resets the locked field to 0.
                        if (scaffoldDto.ScaffoldStateModel.Volume != null)
                            targetDto.Value = decimal.ToDouble((decimal)scaffoldDto.ScaffoldStateModel.Volume);
                        else
                            targetDto.Value = 0;
                        targetDto.IsEnabled = false;
                    }
                    else
                    {
                        // With manual volume on, the existing Value is kept untouched.
                        if (!manualVolume)
                        {
                            targetDto.Value = calculateVolume(lenght, width, height);
                        }
                        targetDto.IsEnabled = false;
                    }
                    targetDto.IsVisible = true;
                }
                else
                {
                    if (!manualVolume)
                    {
                        targetDto.Value = calculateVolume(lenght, width, height);
                    }
                    // The computed volume is read-only. Only the manual toggle below can unlock
                    // it.
                    targetDto.IsEnabled = false;
                    targetDto.IsVisible = true;
                }
            }
            else
            {
                // Hidden fields are zeroed and returned before the manual and business-logic
                // steps.
                targetDto.Value = 0;
                targetDto.IsEnabled = false;
                targetDto.IsVisible = false;
                return targetDto;
            }
            // Applied after every visible branch, so turning on manual volume unlocks the field
            // even when a scaffold's stored volume was shown.
            if (manualVolume)
            {
                targetDto.IsEnabled = true;
            }
            // May disable the field again, even after the manual toggle unlocked it.
            _requestService.DisableDueToBusinessLogic(targetDto, RequestFormDatabaseField.VolumeControl, _requestFormControllerService.RequestModel);
            return targetDto;
        });
    }

    /// <summary>
    /// Multiplies the three dimensions, for example 2, 3 and 4 give 24. If any one is null the
    /// result is 0, and a zero dimension also gives 0.
    /// </summary>
    private double calculateVolume(double? lenght, double? width, double? height)
    {
        if (lenght != null && width != null && height != null)
        {
            var volume = (double)(lenght * width * height);
            return volume;
        }
        return 0;
    }
}
