/*
 * Edits the request's approver comment in a multiline editor. It fills the editor from the loaded
 * request and delegates updates to an ICommentApproverControlLogic from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class CommentApproverControl : AbstractMultilineEditor
{
    public CommentApproverControl()
    {
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        // A null request or an empty comment skips SetValue and leaves the editor text untouched.
        // Passing this check also means RequestModel is non-null for the ! access below.
        if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.CommentApprover))
        {
            SetValue(_requestFormControllerService.RequestModel!.CommentApprover);
        }

        var controlState = _requestService.GetRequestField(RequestFormDatabaseField.CommentApproverControl);

        SetControlState(controlState);
    }

    public override void SetValue(string value)
    {
        Text = value;
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<ICommentApproverControlLogic>());
    }


    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<ICommentApproverControlLogic>());
    }
}
