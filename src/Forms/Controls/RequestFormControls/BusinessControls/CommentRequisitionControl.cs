/*
 * Edits the request's requisition comment in a multiline editor. LoadData copies a non-empty
 * stored comment into Text and then applies the field's state, and updates go through an
 * ICommentRequisitionControlLogic from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class CommentRequisitionControl : AbstractMultilineEditor
{
    public CommentRequisitionControl()
    {
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.CommentRequisition))
        {
            SetValue(_requestFormControllerService.RequestModel!.CommentRequisition);
        }

        var controlState = _requestService.GetRequestField(RequestFormDatabaseField.CommentRequisitionControl);

        SetControlState(controlState);
    }

    /// <summary>
    /// Writes straight to Text with no checks, so callers decide whether an empty value is passed.
    /// </summary>
    public override void SetValue(string value)
    {
        Text = value;
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<ICommentRequisitionControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<ICommentRequisitionControlLogic>());
    }
}
