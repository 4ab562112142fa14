/*
 * Shows the request's location-on-jobsite text in a multiline editor, applies the field state the
 * request service returns for it on load, and passes the matching logic object to the base class
 * for updates.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class LocationOnJobsiteControl : AbstractMultilineEditor
    {
        public LocationOnJobsiteControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // A null model, null text, or empty text leaves the editor content untouched. The
            // field lookup below still runs, so the control's state is applied regardless.
            if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.LocationOnJobsite))
                SetValue(_requestFormControllerService.RequestModel.LocationOnJobsite);

            var field = _requestService.GetRequestField(RequestFormDatabaseField.LocationOnJobsiteControl);
            SetControlState(field);
        }

        public override void SetValue(string value) => Text = value;

        /// <summary>
        /// The logic object is obtained from the service locator at call time for both update
        /// paths.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<ILocationOnJobsiteControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<ILocationOnJobsiteControlLogic>());
    }
}
