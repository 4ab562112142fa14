/*
 * Shows the request's notes in a multiline editor, applies the notes field state from the request
 * service on load, and passes the notes logic object to the base class for updates.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Request.Logic;
using System.Collections.Generic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls
{
    public class NotesControl : AbstractMultilineEditor
    {
        public NotesControl() => Dependents = new List<RequestFormDatabaseField>();

        public override void LoadData()
        {
            // Null or empty notes leave the editor text unchanged. The field state is still
            // applied afterwards, even when the request model is null.
            if (!string.IsNullOrEmpty(_requestFormControllerService.RequestModel?.Notes))
                SetValue(_requestFormControllerService.RequestModel.Notes);

            var field = _requestService.GetRequestField(RequestFormDatabaseField.NotesControl);
            SetControlState(field);
        }

        public override void SetValue(string value) => Text = value;

        /// <summary>
        /// The logic object is looked up in the service locator on every call rather than cached by
        /// the control.
        /// </summary>
        public override void Update() => Update(ServiceLocator.Current.GetInstance<INotesControlLogic>());

        public override void UpdateWithoutPropagation() => UpdateWithoutPropagation(ServiceLocator.Current.GetInstance<INotesControlLogic>());
    }
}
