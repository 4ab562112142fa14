/*
 * Shows the request's nullable ManualCalculationsVolume flag in a switch and passes its logic
 * object to the base class for updates. Its Dependents list names the volume control.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class ManualCalculationsVolumeControl : AbstractSwitch
    {
        /// <summary>
        /// Dependents holds one entry, VolumeControl. This is the same pattern the manual
        /// linear-meters switch uses with LinearMetersControl.
        /// </summary>
        public ManualCalculationsVolumeControl() => Dependents = new List<RequestFormDatabaseField> { RequestFormDatabaseField.VolumeControl };

        public override void LoadData()
        {
            // If the model or the flag is null, the switch keeps its current state. No request
            // field state is applied here.
            if (_requestFormControllerService.RequestModel?.ManualCalculationsVolume != null)
                SetValue(_requestFormControllerService.RequestModel.ManualCalculationsVolume.Value);
        }

        public override void SetValue(bool value) => IsToggled = value;

        /// <summary>
        /// The logic object comes from the service locator on every call to either update method.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<IManualCalculationsVolumeControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<IManualCalculationsVolumeControlLogic>());
    }
}
