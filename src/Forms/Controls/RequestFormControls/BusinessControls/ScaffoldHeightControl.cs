/*
 * Numeric field for scaffold height that converts between stored length units and display units
 * with two-decimal precision. A change propagates to the volume and linear meters controls, and
 * updates use the height logic resolved from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class ScaffoldHeightControl : AbstractNumeric
{
    public ScaffoldHeightControl()
    {
        // Height feeds both derived quantities, so both are notified on change.
        Dependents = new List<RequestFormDatabaseField>()
        {
            RequestFormDatabaseField.VolumeControl,
            RequestFormDatabaseField.LinearMetersControl,
        };
    }

    public override void LoadData()
    {
        // Precision is set before any value is written. When the model has no height, the current
        // value is left unchanged.
        Precision = 2;
        if (_requestFormControllerService.RequestModel?.ScaffoldHeight is not null)
        {
            SetValue(_requestFormControllerService.RequestModel.ScaffoldHeight.Value);
        }
    }

    public override void SetValue(double value)
    {
        // The stored value is converted to display units, and GetValue converts back, so callers
        // always work in stored units.
        Value = _unitConversionHelper.ToDisplay(value, TypeOfMeasurement.Length);
    }

    public override double GetValue()
    {
        return _unitConversionHelper.FromDisplay(Value, TypeOfMeasurement.Length);
    }

    public override void Update()
    {
        // The logic is resolved from the locator on every call instead of being cached.
        Update(ServiceLocator.Current.GetInstance<IScaffoldHeightControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IScaffoldHeightControlLogic>());
    }
}
