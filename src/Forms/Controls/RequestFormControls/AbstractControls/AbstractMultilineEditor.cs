/*
 * Gives request-form controls built around one MultilineEditor their shared behaviour, exposing
 * its text, mandatory flag and enabled state as pass-through properties. The constructor resolves
 * services and hooks the editor's Focused and Completed events. The editor only joins the layout
 * when SetLayout adds it to the inner grid. Changes reach the controller service in two ways:
 * Update broadcasts after a logic-driven refresh, and completing an edit broadcasts directly.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Request.Validation;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.Forms.Interfaces;
using System.Collections.Generic;
using Microsoft.Maui.Controls.Shapes;

namespace ZalreTia.Forms.Controls.RequestFormControls.AbstractControls
{
    public abstract class AbstractMultilineEditor : Grid, IRequestMultilineEditor
    {
        #region [01 Dependecy Injection Services]

        protected IRequestStateService _requestStateService;
        protected IRequestFormControllerService _requestFormControllerService;
        protected IAppDataContainer _data;
        protected IRequestService _requestService;
        protected IRequestMandatoryValidator _requestMandatoryValidator; 
        private readonly IResourceService _resourceService; 

        #endregion [01 Dependecy Injection Services]

        #region [02 Abstract Methods]

        public abstract void Update();
        public abstract void UpdateWithoutPropagation();
        public abstract void LoadData();
        public abstract void SetValue(string value); 

        #endregion [02 Abstract Methods]

        private readonly Grid _controlLayoutContainer = new Grid();      
        private readonly MultilineEditor _multilineEditor = new MultilineEditor();

        protected AbstractMultilineEditor()
        {
            _requestStateService = ServiceLocator.Current.GetInstance<IRequestStateService>();
            _requestFormControllerService = ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
            _data = ServiceLocator.Current.GetInstance<IAppDataContainer>();
            _requestService = ServiceLocator.Current.GetInstance<IRequestService>();
            _requestMandatoryValidator = ServiceLocator.Current.GetInstance<IRequestMandatoryValidator>();
            _resourceService = ServiceLocator.Current.GetInstance<IResourceService>(); 
            _multilineEditor.Focused += OnFocus;
            _multilineEditor.Completed += OnCompleted;
            _multilineEditor.AutomationId = "AbstractMultilineEditor";
        }

        #region [03 IRequestControl Properties]

        public RequestFormDatabaseField FieldType { get; set; }
        public List<RequestFormDatabaseField> Dependents { get; set; }
        public IRequestControlLabel Label { get; set; }
        public IRequestControlGroupHeaderLabel ParentGroupHeaderLabel { get; set; }

        /// <summary>
        /// IsMandatory, Text and IsEnabled read and write the editor, which exists from field
        /// initialisation, so setting them before SetLayout still takes effect.
        /// </summary>
        public bool IsMandatory
        {
            get => _multilineEditor.IsMandatory;
            set => _multilineEditor.IsMandatory = value;
        }
        
        public string Text
        {
            get => _multilineEditor.Text;
            set => _multilineEditor.Text = value;
        }

        public bool IsEnabled
        {
            get => _multilineEditor.IsEnabled;
            set => _multilineEditor.IsEnabled = value;
        }
        
        public new bool IsVisible
        {
            get => base.IsVisible;
            set => base.IsVisible = value;
        }

        #endregion [03 IRequestControl Properties]

        #region [03 IRequestControl Methods]

        public string GetValue() => Text;

        /// <summary>
        /// Copies text, mandatory flag and enabled state from the DTO; visibility is left as it is.
        /// </summary>
        public void RefreshView(MultilineEditorDto dto)
        {
            Text = dto.Text;
            IsMandatory = dto.IsMandatory;
            IsEnabled = dto.IsEnabled;
        }

        /// <summary>
        /// Only emptiness goes to the mandatory validator: null and empty text count as missing,
        /// while whitespace-only text does not.
        /// </summary>
        public ValidationResult Validate()
        {
            return _requestMandatoryValidator.Validate(this, string.IsNullOrEmpty(Text));
        }

        /// <summary>
        /// The previous text is read before RefreshView overwrites it, so the broadcast can report
        /// whether the logic changed it.
        /// </summary>
        public void Update(IAbstractMultilineEditorLogic logic)
        {
            var previousValue = GetValue();
            MultilineEditorDto dto = logic.Update();
            RefreshView(dto);
            _requestFormControllerService.BroadcastTo(this, Dependents, dto.IsDirty, ValueChanged(previousValue, dto.Text));
        }

        /// <summary>
        /// Applies the logic's mandatory and enabled state but puts the current text back over the
        /// logic's text, and broadcasts nothing.
        /// </summary>
        public void UpdateWithoutPropagation(IAbstractMultilineEditorLogic logic)
        {
            var previousValue = GetValue();
            MultilineEditorDto dto = logic.Update();
            dto.Text = previousValue;
            RefreshView(dto);
        }

        /// <summary>
        /// The editor grows with its text; RenderTwoRowsOneColumn then places the inner grid with
        /// Label on this control.
        /// </summary>
        public void SetLayout()
        {
            _multilineEditor.AutoSize = EditorAutoSizeOption.TextChanges;
            _multilineEditor.Margin = new Thickness(0);
            _controlLayoutContainer.Children.Add(_multilineEditor);
            _resourceService.RenderTwoRowsOneColumn(this, _controlLayoutContainer, Label);
        }

        #endregion [03 IRequestControl Methods]

        #region [04 Events]

        /// <summary>
        /// Focusing the editor clears the controller's path before the user types.
        /// </summary>
        private void OnFocus(object sender, FocusEventArgs e)
        {
            _requestFormControllerService.ClearPath();
        }

        /// <summary>
        /// Completing an edit broadcasts to Dependents through the overload without dirty or
        /// changed flags, whether or not the text changed.
        /// </summary>
        private void OnCompleted(object sender, EventArgs e)
        {
            _requestFormControllerService.BroadcastTo(this, Dependents);
        }

        #endregion [04 Events]

        #region [05 Helpers]

        /// <summary>
        /// Copies only the mandatory flag from the request field.
        /// </summary>
        protected void SetControlState(RequestField requestField)
        {
            IsMandatory = requestField.IsMandatory;
        }
        /// <summary>
        /// Plain ordinal string comparison: case differences count, and null against "" counts as a
        /// change.
        /// </summary>
        private bool ValueChanged(string previousValue, string actualValue)
        {
            return actualValue != previousValue;
        }

        #endregion [05 Helpers]
    }
}
