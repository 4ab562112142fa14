/*
 * Numeric request-form control for the number of legs: it loads the value from the request model
 * and runs the number-of-legs logic on Update. Its only dependent is the linear meters control.
 * Reading and writing both turn the double.MinValue sentinel into 0, so callers never see that
 * sentinel.
 */
using Microsoft.Maui.Controls;

using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

/// <summary>
/// Represents the control used for selecting the number of legs.
/// </summary>
public class NumberOfLegsControl : AbstractNumeric
{
    public NumberOfLegsControl()
    {
        Dependents = new List<RequestFormDatabaseField>
        {
            RequestFormDatabaseField.LinearMetersControl
        };
    }

    public override void LoadData()
    {
        // Precision is reset to 0 on every load, before the stored value is applied.
        Precision = 0;

        // A missing NumberOfLegs leaves the current value as it is rather than clearing it.
        if (_requestFormControllerService.RequestModel?.NumberOfLegs.HasValue == true)
        {
            SetValue(_requestFormControllerService.RequestModel.NumberOfLegs.Value);
        }
    }

    public override void SetValue(double value)
    {
        // The sentinel is stored as 0, so SetValue(double.MinValue) leaves Value at 0.
        if (value == double.MinValue)
        {
            Value = 0;
            return;
        }

        Value = value;
    }

    public override double GetValue()
    {
        // This mirrors SetValue, so a Value holding double.MinValue reads back as 0.
        if (Value == double.MinValue)
        {
            return 0;
        }

        return Value;
    }

    public override void Update()
    {
        Update(CommonServiceLocator.ServiceLocator.Current.GetInstance<INumberOfLegsControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(CommonServiceLocator.ServiceLocator.Current.GetInstance<INumberOfLegsControlLogic>());
    }
}
