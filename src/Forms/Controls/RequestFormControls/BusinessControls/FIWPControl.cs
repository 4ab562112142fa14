/*
 * Shows the request's FIWP text in a single-line entry, applies the request service's field state
 * for it on load, and hands the FIWP logic object to the base class for updates.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class FIWPControl : AbstractEntry
    {
        public FIWPControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // A null or empty FIWP keeps the current Text. The field state is applied afterwards
            // in every case.
            if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.FIWP))
                SetValue(_requestFormControllerService.RequestModel.FIWP);

            var field = _requestService.GetRequestField(RequestFormDatabaseField.FIWPControl);
            SetControlState(field);
        }

        public override void SetValue(string value) => Text = value;

        /// <summary>
        /// The logic object is looked up in the service locator on each call instead of being held
        /// by the control.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<IFIWPControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IFIWPControlLogic>());
    }
}
