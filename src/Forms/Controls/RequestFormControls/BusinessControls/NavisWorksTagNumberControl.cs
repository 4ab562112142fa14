/*
 * Shows the request's NavisWorks tag number in a single-line entry, applies the field state the
 * request service returns for it on load, and hands the tag-number logic object to the base class
 * for updates.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class NavisWorksTagNumberControl : AbstractEntry
    {
        public NavisWorksTagNumberControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // A null model, null value, or empty string leaves Text untouched. Either way, the
            // field state lookup and SetControlState below always run.
            if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.NavisWorksTagNumber))
                SetValue(_requestFormControllerService.RequestModel.NavisWorksTagNumber);

            var field = _requestService.GetRequestField(RequestFormDatabaseField.NavisWorksTagNumberControl);
            SetControlState(field);
        }

        public override void SetValue(string value) => Text = value;

        /// <summary>
        /// The logic object is fetched from the service locator each time an update method is
        /// called, not kept in a field.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<INavisWorksTagNumberControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<INavisWorksTagNumberControlLogic>());
    }
}
