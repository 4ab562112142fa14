/*
 * Free-text field for the scaffold reference number that loads from the request model and takes
 * its mandatory state from the configured request field. It has no dependents, so its updates
 * never notify other controls.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class ScaffoldReferenceNumberControl : AbstractEntry
{
    public ScaffoldReferenceNumberControl()
    {
        // The empty list means broadcasts from this control reach no other field.
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        // Null and empty strings are both skipped, leaving the field's text untouched.
        if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.ScaffoldReferenceNumber))
        {
            SetValue(_requestFormControllerService.RequestModel.ScaffoldReferenceNumber);
        }

        // Mandatory state is applied whether or not a value was loaded.
        var requestField = _requestService.GetRequestField(RequestFormDatabaseField.ScaffoldReferenceNumberControl);
        SetControlState(requestField);
    }

    public override void SetValue(string value)
    {
        Text = value;
    }

    public override void Update()
    {
        // The reference number logic is resolved from the locator on each call.
        Update(ServiceLocator.Current.GetInstance<IScaffoldReferenceNumberControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IScaffoldReferenceNumberControlLogic>());
    }
}
