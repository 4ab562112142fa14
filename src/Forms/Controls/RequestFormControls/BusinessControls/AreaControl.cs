/*
 * Binds the request's area to a data picker. LoadData and SetValue both look up the request's
 * AreaId in the cached area models, and both Update variants delegate to an IAreaControlLogic that
 * is resolved from the service locator on each call.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class AreaControl : AbstractDataPicker
{
    public AreaControl()
    {
        // Lists the project and scaffold fields as dependents of this one; the other pickers in
        // these files leave the list empty.
        Dependents = new List<RequestFormDatabaseField>
        {
            RequestFormDatabaseField.ProjectControl,
            RequestFormDatabaseField.ScaffoldControl
        };
    }

    public override void LoadData()
    {
        // When RequestModel is null, a null id is passed along with the area list cast to
        // ILabeledBaseModel.
        DataPickerItemDto? areaDto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.AreaId, _data.AreaModels.Cast<ILabeledBaseModel>().ToList());

        // Without a match, no initial data is set, but the field state below is still applied.
        if (areaDto != null)
        {
            SetControlInitialData(CreateDataPickerDto(areaDto));
        }

        RequestField? controlState = _requestService.GetRequestField(RequestFormDatabaseField.AreaControl);

        SetControlState(controlState);
    }

    public override void SetValue()
    {
        DataPickerItemDto? areaDto = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.AreaId, _data.AreaModels.Cast<ILabeledBaseModel>().ToList());

        if (areaDto != null)
        {
            SetValue(areaDto);
        }
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<IAreaControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IAreaControlLogic>());
    }
}
