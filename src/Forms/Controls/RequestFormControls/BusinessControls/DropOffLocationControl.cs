/*
 * Shows the request's drop-off location text in a multiline editor, applies the field state stored
 * by the request service on load, and passes the drop-off logic to the base class for updates.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class DropOffLocationControl : AbstractMultilineEditor
    {
        public DropOffLocationControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // A null or empty location leaves the editor text as it was. The field state below is
            // applied either way, even when the request model is null.
            if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.DropOffLocation))
                SetValue(_requestFormControllerService.RequestModel.DropOffLocation);

            var field = _requestService.GetRequestField(RequestFormDatabaseField.DropOffLocationControl);
            SetControlState(field);
        }

        public override void SetValue(string value) => Text = value;

        /// <summary>
        /// The logic object is resolved through the service locator each time an update runs.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<IDropOffLocationControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IDropOffLocationControlLogic>());
    }
}
