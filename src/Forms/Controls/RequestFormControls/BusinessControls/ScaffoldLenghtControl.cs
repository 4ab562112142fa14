/*
 * Numeric field for scaffold length, shown in display length units with two-decimal precision and
 * converted back to stored units on read. A change notifies only the volume control, and updates
 * use the length logic from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class ScaffoldLenghtControl : AbstractNumeric
{
    public ScaffoldLenghtControl()
    {
        // Length affects volume only, unlike height, which also feeds linear meters.
        Dependents = new List<RequestFormDatabaseField>()
        {
            RequestFormDatabaseField.VolumeControl,
        };
    }

    public override void LoadData()
    {
        // Precision is set first. The value is assigned only when the model has a length;
        // otherwise the field keeps its current value.
        Precision = 2;
        if (_requestFormControllerService.RequestModel?.ScaffoldLength is not null)
        {
            SetValue(_requestFormControllerService.RequestModel.ScaffoldLength.Value);
        }
    }

    public override void SetValue(double value)
    {
        // Converts the stored length into display units. GetValue performs the reverse conversion.
        Value = _unitConversionHelper.ToDisplay(value, TypeOfMeasurement.Length);
    }

    public override double GetValue()
    {
        return _unitConversionHelper.FromDisplay(Value, TypeOfMeasurement.Length);
    }

    public override void Update()
    {
        // The length logic instance is resolved anew on each update.
        Update(ServiceLocator.Current.GetInstance<IScaffoldLenghtControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IScaffoldLenghtControlLogic>());
    }
}
