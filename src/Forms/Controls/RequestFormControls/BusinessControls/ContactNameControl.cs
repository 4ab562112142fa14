/*
 * Edits the request's contact name in a single-line entry. It loads any non-empty stored name,
 * applies the field's state, and delegates updates to an IContactNameControlLogic from the service
 * locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class ContactNameControl : AbstractEntry
{
    public ContactNameControl()
    {
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        // A null request model or an empty name leaves Text as it was. The same check lets the !
        // access below assume a loaded request.
        if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.ContactName))
        {
            SetValue(_requestFormControllerService.RequestModel!.ContactName);
        }

        var controlState = _requestService.GetRequestField(RequestFormDatabaseField.ContactNameControl);

        SetControlState(controlState);
    }

    public override void SetValue(string value)
    {
        Text = value;
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<IContactNameControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IContactNameControlLogic>());
    }
}
