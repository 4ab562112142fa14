/*
 * Shows the request's nullable Internal flag in a switch and hands the internal logic object to
 * the base class for updates.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class InternalControl : AbstractSwitch
    {
        /// <summary>
        /// No fields are listed in Dependents for this switch.
        /// </summary>
        public InternalControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // When the model or the flag is null, SetValue is skipped and the switch keeps its
            // state. No request field state is applied here.
            if (_requestFormControllerService.RequestModel?.Internal != null)
                SetValue(_requestFormControllerService.RequestModel.Internal.Value);
        }

        public override void SetValue(bool value) => IsToggled = value;

        /// <summary>
        /// The service locator supplies the logic object each time Update or
        /// UpdateWithoutPropagation runs.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<IInternalControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IInternalControlLogic>());
    }
}
