/*
 * Shows the request's elevation in a numeric control with two decimal places. The stored value
 * goes through _unitConversionHelper as a Length on the way in and on the way out, and the
 * elevation logic is passed to the base class for updates.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class ElevationControl : AbstractNumeric
    {
        public ElevationControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // Precision is set on every load before any value is shown, and it is set even when
            // the request has no elevation.
            Precision = 2;

            if (_requestFormControllerService.RequestModel?.Elevation != null)
                SetValue(_requestFormControllerService.RequestModel.Elevation.Value);
        }

        /// <summary>
        /// SetValue uses ToDisplay and GetValue uses FromDisplay with the same Length type, so the
        /// base class always reads a converted value, not the raw display number.
        /// </summary>
        public override void SetValue(double value) => Value = _unitConversionHelper.ToDisplay(value, TypeOfMeasurement.Length);

        public override double GetValue() => _unitConversionHelper.FromDisplay(Value, TypeOfMeasurement.Length);

        public override void Update() => Update(ServiceLocator.Current.GetInstance<IElevationControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IElevationControlLogic>());
    }
}
