/*
 * Data-picker control for the request's project. It fills the picker with the project that matches
 * the model's ProjectId in the project list, and it runs the project logic on Update. The area and
 * scaffold controls are its dependents and follow its changes through the broadcast.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

/// <summary>
/// Represents the control used for selecting the project. 
/// </summary>
public class ProjectControl : AbstractDataPicker
{
    public ProjectControl()
    {
        Dependents = new List<RequestFormDatabaseField>
        {
            RequestFormDatabaseField.AreaControl,
            RequestFormDatabaseField.ScaffoldControl
        };
    }

    public override void LoadData()
    {
        // The id and the project list go to GetDataPickerItemDto; a null result leaves the picker
        // without initial data, but the mandatory state from the project field is applied either
        // way.
        var initialData = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.ProjectId,
            _data.ProjectModels.Cast<CommonNoninjectables.Interfaces.ILabeledBaseModel>().ToList());

        if (initialData != null)
        {
            SetControlInitialData(CreateDataPickerDto(initialData));
        }

        var requestField = _requestService.GetRequestField(RequestFormDatabaseField.ProjectControl);
        SetControlState(requestField);
    }

    public override void SetValue()
    {
        // Unlike LoadData, this sets only the value, with no initial data or control state, and a
        // null result keeps the current selection.
        var initialData = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.ProjectId,
            _data.ProjectModels.Cast<CommonNoninjectables.Interfaces.ILabeledBaseModel>().ToList());

        if (initialData != null)
        {
            SetValue(initialData);
        }
    }

    public override void Update()
    {
        // The project logic is resolved from the service locator on every call.
        Update(CommonServiceLocator.ServiceLocator.Current.GetInstance<IProjectControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(CommonServiceLocator.ServiceLocator.Current.GetInstance<IProjectControlLogic>());
    }
}
