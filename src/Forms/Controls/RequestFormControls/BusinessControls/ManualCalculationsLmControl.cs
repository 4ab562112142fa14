/*
 * Shows the request's nullable ManualCalculationLinearMeters flag in a switch and passes its logic
 * object to the base class for updates. It is the one switch here that lists another field, the
 * linear meters control, in its Dependents.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class ManualCalculationsLmControl : AbstractSwitch
    {
        /// <summary>
        /// Dependents holds exactly one entry, LinearMetersControl. It is the only link from this
        /// switch to another field that is visible in this control.
        /// </summary>
        public ManualCalculationsLmControl() => Dependents = new List<RequestFormDatabaseField> { RequestFormDatabaseField.LinearMetersControl };

        public override void LoadData()
        {
            // A null model or a null flag leaves the switch unchanged, and no field state is
            // fetched.
            if (_requestFormControllerService.RequestModel?.ManualCalculationLinearMeters != null)
                SetValue(_requestFormControllerService.RequestModel.ManualCalculationLinearMeters.Value);
        }

        public override void SetValue(bool value) => IsToggled = value;

        /// <summary>
        /// The logic instance is resolved from the service locator when each update method is
        /// called.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<IManualCalculationsLmControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IManualCalculationsLmControlLogic>());
    }
}
