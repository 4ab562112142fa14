/*
 * Shows the request's linear meters in a numeric control with two decimal places. Stored values
 * are converted as a Length through _unitConversionHelper for display and converted back when
 * read. The linear-meters logic object is passed to the base class for updates.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class LinearMetersControl : AbstractNumeric
    {
        public LinearMetersControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // Precision is fixed at 2 on each load, before the optional value is set, so it
            // applies even when no value is stored.
            Precision = 2;

            if (_requestFormControllerService.RequestModel?.LinearMeters != null)
                SetValue(_requestFormControllerService.RequestModel.LinearMeters.Value);
        }

        /// <summary>
        /// ToDisplay on write and FromDisplay on read use the same Length type, so GetValue returns
        /// the stored unit rather than the shown number.
        /// </summary>
        public override void SetValue(double value) => Value = _unitConversionHelper.ToDisplay(value, TypeOfMeasurement.Length);

        public override double GetValue() => _unitConversionHelper.FromDisplay(Value, TypeOfMeasurement.Length);

        public override void Update() => Update(ServiceLocator.Current.GetInstance<ILinearMetersControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<ILinearMetersControlLogic>());
    }
}
