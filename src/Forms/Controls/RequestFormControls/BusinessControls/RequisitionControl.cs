/*
 * Data-picker control for the request's requisition. It fills the picker from the requisition list
 * using the model's RequisitionId, runs the requisition logic on Update and starts with no
 * dependents.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

/// <summary>
/// Represents the control used for selecting the requisition. 
/// </summary>
public class RequisitionControl : AbstractDataPicker
{
    public RequisitionControl()
    {
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        // GetDataPickerItemDto receives the id and the requisition list; a null result skips the
        // initial data, and the mandatory state from the requisition field is applied either way.
        var initialData = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.RequisitionId,
            _data.RequisitionModels.Cast<CommonNoninjectables.Interfaces.ILabeledBaseModel>().ToList());

        if (initialData != null)
        {
            SetControlInitialData(CreateDataPickerDto(initialData));
        }

        var requestField = _requestService.GetRequestField(RequestFormDatabaseField.RequisitionControl);
        SetControlState(requestField);
    }

    public override void SetValue()
    {
        // This sets the value only; a null result leaves the current selection in place.
        var initialData = GetDataPickerItemDto(_requestFormControllerService.RequestModel?.RequisitionId,
            _data.RequisitionModels.Cast<CommonNoninjectables.Interfaces.ILabeledBaseModel>().ToList());

        if (initialData != null)
        {
            SetValue(initialData);
        }
    }

    public override void Update()
    {
        Update(CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequisitionControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequisitionControlLogic>());
    }
}
