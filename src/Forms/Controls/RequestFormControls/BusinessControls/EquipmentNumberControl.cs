/*
 * Shows the request's equipment number in a single-line entry, applies the field state the request
 * service returns for it on load, and passes the equipment-number logic object to the base class
 * for updates.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class EquipmentNumberControl : AbstractEntry
    {
        public EquipmentNumberControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // Only a non-empty number is written into Text. A null model, null value, or empty
            // string leaves the entry as it is, but SetControlState below still runs.
            if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.EquipmentNumber))
                SetValue(_requestFormControllerService.RequestModel.EquipmentNumber);

            var field = _requestService.GetRequestField(RequestFormDatabaseField.EquipmentNumberControl);
            SetControlState(field);
        }

        public override void SetValue(string value) => Text = value;

        /// <summary>
        /// Both update paths resolve the same logic interface through the service locator at call
        /// time.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<IEquipmentNumberControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IEquipmentNumberControlLogic>());
    }
}
