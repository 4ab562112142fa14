/*
 * Shows the request's nullable ManwatchNeeded flag in a switch and passes the manwatch logic
 * object to the base class whenever the switch is updated.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class ManwatchNeededControl : AbstractSwitch
    {
        /// <summary>
        /// This switch starts with an empty Dependents list.
        /// </summary>
        public ManwatchNeededControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // The switch is set only when both the request model and the flag are non-null.
            // Otherwise it is left as is, and no field state is requested.
            if (_requestFormControllerService.RequestModel?.ManwatchNeeded != null)
                SetValue(_requestFormControllerService.RequestModel.ManwatchNeeded.Value);
        }

        public override void SetValue(bool value) => IsToggled = value;

        /// <summary>
        /// The logic object is resolved through the service locator at call time rather than
        /// stored.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<IManwatchNeededControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IManwatchNeededControlLogic>());
    }
}
