/*
 * Multiline text field for special building instructions that loads its text from the request
 * model and its mandatory state from the request field configuration. It has no dependents, and
 * updates use its logic resolved from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class SpecialBuildingInstructionsControl : AbstractMultilineEditor
{
    public SpecialBuildingInstructionsControl()
    {
        // No other control depends on this text, so broadcasts from here reach nothing.
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        // Null or empty instructions leave the editor text as it is.
        if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.SpecialBuildingInstructions))
        {
            SetValue(_requestFormControllerService.RequestModel.SpecialBuildingInstructions);
        }

        // Mandatory state is applied even when no text was loaded.
        var requestField = _requestService.GetRequestField(RequestFormDatabaseField.SpecialBuildingInstructionsControl);
        SetControlState(requestField);
    }

    public override void SetValue(string value)
    {
        Text = value;
    }

    public override void Update()
    {
        // The instructions logic is resolved from the locator on every call.
        Update(ServiceLocator.Current.GetInstance<ISpecialBuildingInstructionsControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<ISpecialBuildingInstructionsControlLogic>());
    }
}
