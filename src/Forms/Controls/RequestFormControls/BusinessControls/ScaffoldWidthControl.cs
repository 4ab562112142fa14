/*
 * Numeric field for scaffold width, shown in display length units with two-decimal precision and
 * read back in stored units. A width change notifies the volume control, and updates use the width
 * logic from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class ScaffoldWidthControl : AbstractNumeric
{
    public ScaffoldWidthControl()
    {
        // Width feeds volume, so the volume control is notified on change.
        Dependents = new List<RequestFormDatabaseField>()
        {
            RequestFormDatabaseField.VolumeControl,
        };
    }

    public override void LoadData()
    {
        // Precision is set before loading. When the model has no width, the field is not written.
        Precision = 2;
        if (_requestFormControllerService.RequestModel?.ScaffoldWidth is not null)
        {
            SetValue(_requestFormControllerService.RequestModel.ScaffoldWidth.Value);
        }
    }

    public override void SetValue(double value)
    {
        // Converts a stored length to display units. GetValue converts back to stored units.
        Value = _unitConversionHelper.ToDisplay(value, TypeOfMeasurement.Length);
    }

    public override double GetValue()
    {
        return _unitConversionHelper.FromDisplay(Value, TypeOfMeasurement.Length);
    }

    public override void Update()
    {
        // The width logic is resolved from the locator each time.
        Update(ServiceLocator.Current.GetInstance<IScaffoldWidthControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IScaffoldWidthControlLogic>());
    }
}
