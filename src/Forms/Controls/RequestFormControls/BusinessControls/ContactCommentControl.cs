/*
 * Edits the request's contact comment in a multiline editor. It loads any non-empty stored comment
 * and delegates updates to an IContactCommentControlLogic that is resolved on each call.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class ContactCommentControl : AbstractMultilineEditor
{
    public ContactCommentControl()
    {
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.ContactComment))
        {
            SetValue(_requestFormControllerService.RequestModel!.ContactComment);
        }

        // The field state is fetched and applied even when no comment was loaded, so an empty
        // editor still gets its state.
        var controlState = _requestService.GetRequestField(RequestFormDatabaseField.ContactCommentControl);

        SetControlState(controlState);
    }

    public override void SetValue(string value)
    {
        Text = value;
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<IContactCommentControlLogic>());
    }

    /// <summary>
    /// Uses the same logic type as Update; only the base overload, which skips propagation,
    /// differs.
    /// </summary>
    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IContactCommentControlLogic>());
    }
}
