/*
 * Shows the request's nullable FixedErectionDate value as a switch position and passes the
 * fixed-erection logic object to the base class for updates.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class FixedErectionControl : AbstractSwitch
    {
        /// <summary>
        /// The Dependents list is empty, so this switch lists no other field.
        /// </summary>
        public FixedErectionControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // The nullable value is used only when present, and its underlying value is passed to
            // SetValue(bool). If it is null, or the model is missing, the switch is left
            // unchanged.
            if (_requestFormControllerService.RequestModel?.FixedErectionDate != null)
                SetValue(_requestFormControllerService.RequestModel.FixedErectionDate.Value);
        }

        public override void SetValue(bool value) => IsToggled = value;

        /// <summary>
        /// The logic object is resolved from the service locator each time either update method
        /// runs.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<IFixedErectionControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IFixedErectionControlLogic>());
    }
}
