/*
 * Edits the request's contact information. When the request holds none, it falls back to the
 * current user's own contact details, and it delegates updates to an
 * IContactInformationControlLogic from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class ContactInformationControl : AbstractMultilineEditor
{
    /// <summary>
    /// Resolved once in the constructor and used only to find the current user's PersonId.
    /// </summary>
    private IUserManager _userManager;

    public ContactInformationControl()
    {
        _userManager = ServiceLocator.Current.GetInstance<IUserManager>();
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.ContactInformation))
        {
            SetValue(_requestFormControllerService.RequestModel!.ContactInformation);
        }
        else
        {
            // Single requires exactly one cached person whose Id equals the current user's
            // PersonId and throws otherwise. This branch also runs when the request model is null.
            var contactInformation = _data.PersonModels.Single(person => person.Id == _userManager.CurrentUser.PersonId).ContactInformation;

            if (!string.IsNullOrEmpty(contactInformation))
            {
                SetValue(contactInformation);
            }
        }

        var controlState = _requestService.GetRequestField(RequestFormDatabaseField.ContactInformationControl);

        SetControlState(controlState);
    }

    public override void SetValue(string value)
    {
        Text = value;
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<IContactInformationControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IContactInformationControlLogic>());
    }
}
