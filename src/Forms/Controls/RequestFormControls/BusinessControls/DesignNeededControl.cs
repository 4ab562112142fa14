/*
 * Shows the request's nullable DesignNeeded flag in a switch control and hands the design-needed
 * logic object to the base class whenever the switch is updated.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class DesignNeededControl : AbstractSwitch
    {
        /// <summary>
        /// The Dependents list starts empty, so this switch names no other form field.
        /// </summary>
        public DesignNeededControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // If the request model is missing or the flag is null, the switch keeps its current
            // state. Unlike the text controls, this LoadData fetches no field state from the
            // request service.
            if (_requestFormControllerService.RequestModel?.DesignNeeded != null)
                SetValue(_requestFormControllerService.RequestModel.DesignNeeded.Value);
        }

        /// <summary>
        /// The logic object is resolved from the service locator at call time rather than stored in
        /// a field.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<IDesignNeededControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IDesignNeededControlLogic>());

        public override void SetValue(bool value) => IsToggled = value;
    }
}
