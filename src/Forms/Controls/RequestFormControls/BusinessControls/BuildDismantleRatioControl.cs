/*
 * Shows the request's build/dismantle ratio in a data picker that has no dependent fields.
 * LoadData and SetValue match the request's ModBuildDismantleRatioId against the cached ratio
 * models, and both Update variants delegate to an IBuildDismantleRatioControlLogic fetched from
 * the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class BuildDismantleRatioControl : AbstractDataPicker
{
    public BuildDismantleRatioControl()
    {
        // An empty list rather than null, so this picker names no fields that depend on it.
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        // With no loaded request, the id passed is null. The ratio list is cast to
        // ILabeledBaseModel so that the shared lookup can work on it.
        DataPickerItemDto? buildDismantleRatioDto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.ModBuildDismantleRatioId, _data.BuildDismantleRatioModels.Cast<ILabeledBaseModel>().ToList());

        if (buildDismantleRatioDto != null)
        {
            SetControlInitialData(CreateDataPickerDto(buildDismantleRatioDto));
        }

        // The field state is read and applied whether or not an initial value was found.
        RequestField? controlState = _requestService.GetRequestField(RequestFormDatabaseField.BuildDismantleRatioControl);

        SetControlState(controlState);
    }

    public override void SetValue()
    {
        DataPickerItemDto? buildDismantleRatioDto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.ModBuildDismantleRatioId, _data.BuildDismantleRatioModels.Cast<ILabeledBaseModel>().ToList());

        if (buildDismantleRatioDto != null)
        {
            SetValue(buildDismantleRatioDto);
        }
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<IBuildDismantleRatioControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IBuildDismantleRatioControlLogic>());
    }
}
