/*
 * Shows the request's EWP text in a single-line entry, applies the request service's field state
 * for it on load, and passes the EWP logic object to the base class for updates.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class EWPControl : AbstractEntry
    {
        public EWPControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // A null or empty value leaves Text unchanged. SetControlState still runs afterwards
            // whether or not text was set.
            if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.EWP))
                SetValue(_requestFormControllerService.RequestModel.EWP);

            var field = _requestService.GetRequestField(RequestFormDatabaseField.EWPControl);
            SetControlState(field);
        }

        public override void SetValue(string value) => Text = value;

        /// <summary>
        /// The logic object comes from the service locator on every call and is never cached in
        /// this control.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<IEWPControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IEWPControlLogic>());
    }
}
