/*
 * Binds a free-text request field to a text entry placed in a grid beside its label. Subclasses
 * provide the load, update and set steps and pass their logic object to Update or
 * UpdateWithoutPropagation. Those methods get an EntryDto and apply it through RefreshView, and
 * only Update broadcasts to Dependents. The controller path is cleared when the entry gains focus,
 * and Dependents are broadcast to when it loses focus.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Request.Validation;
using ZalreTia.Interfaces.Services.Request;
using System.Collections.Generic;
using CommonServiceLocator;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Controls.RequestFormControls.AbstractControls
{
    public abstract class AbstractEntry : Grid, IRequestEntry
    {
        protected IRequestStateService _requestStateService;
        protected IRequestFormControllerService _requestFormControllerService;
        protected IAppDataContainer _data;
        protected IRequestService _requestService;
        protected IRequestMandatoryValidator _requestMandatoryValidator;
        private readonly IResourceService _resourceService;
        private readonly Grid _controlLayoutContainer = new Grid();

        private readonly CustomRadEntry _entry = new CustomRadEntry();
        public RequestFormDatabaseField FieldType { get; set; }
        public List<RequestFormDatabaseField> Dependents { get; set; }
        public IRequestControlLabel Label { get; set; }

        public IRequestControlGroupHeaderLabel ParentGroupHeaderLabel { get; set; }

        protected AbstractEntry()
        {
            _requestStateService = ServiceLocator.Current.GetInstance<IRequestStateService>();
            _requestFormControllerService = ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
            _data = ServiceLocator.Current.GetInstance<IAppDataContainer>();
            _requestService = ServiceLocator.Current.GetInstance<IRequestService>();
            _requestMandatoryValidator = ServiceLocator.Current.GetInstance<IRequestMandatoryValidator>();
            _resourceService = ServiceLocator.Current.GetInstance<IResourceService>();
            _entry.Focused += OnFocus;
            _entry.Unfocused += AbstractEntry_Unfocused;
            _entry.ClearButtonVisibility = ClearButtonVisibility.Never;
        }

        public abstract void Update();

        public abstract void UpdateWithoutPropagation();

        public abstract void LoadData();

        public abstract void SetValue(string value);

        public bool IsMandatory
        {
            get { return _entry.IsMandatory; }
            set { _entry.IsMandatory = value; }
        }

        public string Text
        {
            get { return _entry.Text; }
            set { _entry.Text = value; }
        }

        public bool IsEnabled
        {
            get { return _entry.IsEnabled; }
            set
            {
                _entry.IsEnabled = value;
            }
        }

        public new bool IsVisible
        {
            get => base.IsVisible;
            set => base.IsVisible = value;
        }

        public string GetValue()
        {
            return Text;
        }

        /// <summary>
        /// Writes the text every time, unlike the date picker, which sets its value only on a new
        /// path.
        /// </summary>
        public void RefreshView(EntryDto dto)
        {
            Text = dto.Text;
            IsMandatory = dto.IsMandatory;
            IsEnabled = dto.IsEnabled;
        }

        string IRequestControl.AutomationId { get { return AutomationId; } set { AutomationId = value; } }

        protected void SetControlState(RequestField requestField)
        {
            IsMandatory = requestField.IsMandatory;
        }

        public ValidationResult Validate()
        {
            // Counts both a null and an empty text as missing when the validator checks the
            // mandatory rule.
            return _requestMandatoryValidator.Validate(this, string.IsNullOrEmpty(Text));
        }

        public void Update(IAbstractEntryLogic logic)
        {
            var previousValue = GetValue();
            var dto = logic.Update();
            RefreshView(dto);
            // Compares with ordinal string inequality, so switching between null and an empty
            // string counts as a change.
            _requestFormControllerService.BroadcastTo(this, Dependents, dto.IsDirty, ValueChanged(previousValue, dto.Text));
        }

        public void UpdateWithoutPropagation(IAbstractEntryLogic logic)
        {
            var previousValue = GetValue();
            var dto = logic.Update();

            // Keeps the text currently typed in place of the logic's text, so only the mandatory
            // and enabled states change. Nothing is broadcast to Dependents here.
            dto.Text = previousValue;

            RefreshView(dto);
        }

        public void SetLayout()
        {
            // The entry is added without action buttons, so this control has no clear command.
            _controlLayoutContainer.Children.Add(_entry);
            _resourceService.RenderOneRowTwoColumn(this, _controlLayoutContainer, Label);
        }

        private void OnFocus(object sender, FocusEventArgs e)
        {
            _requestFormControllerService.ClearPath();
        }

        private void AbstractEntry_Unfocused(object sender, FocusEventArgs e)
        {
            // Broadcasts on every focus loss, even when the text did not change while the entry
            // had focus.
            _requestFormControllerService.BroadcastTo(this, Dependents);
        }

        private bool ValueChanged(string previousValue, string actualValue)
        {
            return actualValue != previousValue;
        }
    }
}
