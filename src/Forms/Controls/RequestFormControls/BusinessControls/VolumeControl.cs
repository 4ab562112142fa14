/*
 * Numeric field for volume that converts between stored and display volume units with two-decimal
 * precision. It has no dependents, so it ends the chain that starts at height, length and width,
 * and updates use the volume logic from the service locator.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

public class VolumeControl : AbstractNumeric
{
    public VolumeControl()
    {
        // Volume is a leaf, so nothing is notified when it changes.
        Dependents = new List<RequestFormDatabaseField>();
    }

    public override void LoadData()
    {
        // Precision is set before loading. When the model has no volume, the field is left
        // unchanged.
        Precision = 2;
        if (_requestFormControllerService.RequestModel?.Volume is not null)
        {
            SetValue(_requestFormControllerService.RequestModel.Volume.Value);
        }
    }

    public override void SetValue(double value)
    {
        // Uses the volume measurement type, not length, for both this conversion and the reverse
        // one in GetValue.
        Value = _unitConversionHelper.ToDisplay(value, TypeOfMeasurement.Volume);
    }

    public override double GetValue()
    {
        return _unitConversionHelper.FromDisplay(Value, TypeOfMeasurement.Volume);
    }

    public override void Update()
    {
        // The volume logic is resolved from the locator each time.
        Update(ServiceLocator.Current.GetInstance<IVolumeControlLogic>());
    }

    public override void UpdateWithoutPropagation()
    {
        UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IVolumeControlLogic>());
    }
}
