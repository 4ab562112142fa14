/*
 * Edits the request's contact phone number in a single-line entry. The number is kept as plain
 * text with no formatting or checks here, and updates go through an
 * IContactPhoneNumberControlLogic from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class ContactPhoneNumberControl : AbstractEntry
{
    public ContactPhoneNumberControl()
    {
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.ContactPhoneNumber))
        {
            SetValue(_requestFormControllerService.RequestModel!.ContactPhoneNumber);
        }

        // Read after any value is set, and applied even when the request has no phone number.
        var controlState = _requestService.GetRequestField(RequestFormDatabaseField.ContactPhoneNumberControl);

        SetControlState(controlState);
    }

    public override void SetValue(string value)
    {
        Text = value;
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<IContactPhoneNumberControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IContactPhoneNumberControlLogic>());
    }
}
