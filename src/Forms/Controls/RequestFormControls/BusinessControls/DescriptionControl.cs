/*
 * Edits the request's description in a multiline editor. LoadData copies a non-empty stored
 * description into Text and then applies the state read for DescriptionControl, and updates go
 * through an IDescriptionControlLogic resolved from the service locator on each call.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class DescriptionControl : AbstractMultilineEditor
{
    public DescriptionControl()
    {
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.Description))
        {
            SetValue(_requestFormControllerService.RequestModel!.Description);
        }

        RequestField? controlState = _requestService.GetRequestField(RequestFormDatabaseField.DescriptionControl);

        SetControlState(controlState);
    }

    /// <summary>
    /// Overwrites Text outright; the null and empty check lives in LoadData, not here.
    /// </summary>
    public override void SetValue(string value)
    {
        Text = value;
    }

    public override void Update()
    {
        Update(ServiceLocator.Current.GetInstance<IDescriptionControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IDescriptionControlLogic>());
    }
}
