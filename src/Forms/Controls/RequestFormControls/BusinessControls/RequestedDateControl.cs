/*
 * Date-picker control for the requested date. It parses the request model's RequestedDate string,
 * runs the requested-date logic on Update and starts with no dependents.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

/// <summary>
/// Represents the control used for selecting the requested date.
/// </summary>
public class RequestedDateControl : AbstractDatePicker
{
    public RequestedDateControl()
    {
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        // On load, a missing or unparsable date leaves the picker as it is, and the mandatory
        // state is then applied.
        if (DateTime.TryParse(_requestFormControllerService.RequestModel?.RequestedDate, out DateTime value))
        {
            SetValue(value);
        }

        var requestField = _requestService.GetRequestField(RequestFormDatabaseField.RequestedDateControl);
        SetControlState(requestField);
    }

    public override void SetValue()
    {
        // Here a failed parse sets null, so a model without a valid date clears the control
        // instead of keeping the old date.
        if (DateTime.TryParse(_requestFormControllerService.RequestModel?.RequestedDate, out DateTime value))
        {
            SetValue(value);
        }
        else
        {
            SetValue(null);
        }
    }

    public override void Update()
    {
        Update(CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequestedDateControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(CommonServiceLocator.ServiceLocator.Current.GetInstance<IRequestedDateControlLogic>());
    }
}
