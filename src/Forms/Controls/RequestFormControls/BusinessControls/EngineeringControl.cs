/*
 * Shows the request's nullable Engineering flag in a switch and passes the engineering logic
 * object to the base class when the switch is updated.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class EngineeringControl : AbstractSwitch
    {
        /// <summary>
        /// The Dependents list is empty, so no other field is listed here.
        /// </summary>
        public EngineeringControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // A null model or a null flag leaves the switch untouched. No field state is requested
            // from the request service for this control.
            if (_requestFormControllerService.RequestModel?.Engineering != null)
                SetValue(_requestFormControllerService.RequestModel.Engineering.Value);
        }

        /// <summary>
        /// The logic instance is fetched from the service locator at the moment of each call.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<IEngineeringControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IEngineeringControlLogic>());

        public override void SetValue(bool value) => IsToggled = value;
    }
}
