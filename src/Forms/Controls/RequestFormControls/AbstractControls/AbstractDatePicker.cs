/*
 * Binds a nullable date field on a request form to a date picker placed in a grid beside its label
 * and action buttons. The constructor resolves shared services through the service locator and
 * hooks the picker's tap and popup-close events. Subclasses supply the abstract load, update and
 * set steps and pass their logic object into Update or UpdateWithoutPropagation. Those methods get
 * a DatePickerDto, push it into the picker through RefreshView, and then (only in Update)
 * broadcast to the Dependents list through the form controller service. User edits take the same
 * broadcast route: a tap clears the controller path, and closing the popup with a different date
 * notifies Dependents.
 */
using System;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Interfaces;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Request.Validation;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.ViewModel.Interfaces;
using Unity;
using System.Collections.Generic;
using System.Windows.Input;
using CommonServiceLocator;
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Controls.RequestFormControls.AbstractControls
{
    public abstract class AbstractDatePicker : Grid, IRequestDatePicker
    {
        private readonly IOperationHelper _operation;
        protected IRequestStateService _requestStateService;
        protected IRequestFormControllerService _requestFormControllerService;
        protected IAppDataContainer _data;
        protected IRequestService _requestService;
        protected IRequestFormRenderActionButtonsHelper _requestFormRenderActionButtonsHelper;
        protected IRequestMandatoryValidator _requestMandatoryValidator;

        private readonly Grid _controlLayoutContainer = new Grid();

        private readonly CustomRadDatePicker _nullableDatePicker = new CustomRadDatePicker();

        /// <summary>
        /// Holds the date seen when the user tapped the picker, so the popup-close handler can tell
        /// whether a new date was picked; it is reset to null after each close.
        /// </summary>
        private DateTime? _previousValue;
        private readonly IResourceService _resourceService;
        private readonly ICommandFactory _commandFactory;
        private ICommand _clearCommand;
        public RequestFormDatabaseField FieldType { get; set; }
        public List<RequestFormDatabaseField> Dependents { get; set; }
        public IRequestControlLabel Label { get; set; }
        public IRequestControlGroupHeaderLabel ParentGroupHeaderLabel { get; set; }

        protected AbstractDatePicker()
        {
            _requestFormControllerService = ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
            _requestStateService = ServiceLocator.Current.GetInstance<IRequestStateService>();
            _operation = ServiceLocator.Current.GetInstance<IOperationHelper>();
            _requestFormControllerService = ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
            _requestFormRenderActionButtonsHelper = ServiceLocator.Current.GetInstance<IRequestFormRenderActionButtonsHelper>();
            _data = ServiceLocator.Current.GetInstance<IAppDataContainer>();
            _requestService = ServiceLocator.Current.GetInstance<IRequestService>();
            _commandFactory = ServiceLocator.Current.GetInstance<ICommandFactory>();
            _requestMandatoryValidator = ServiceLocator.Current.GetInstance<IRequestMandatoryValidator>();
            _resourceService = ServiceLocator.Current.GetInstance<IResourceService>();
            _nullableDatePicker.AutomationId = "AbstractDatePicker";
            _nullableDatePicker.IsClearButtonVisible = false;
            _nullableDatePicker.UserTapped += OnUserTapped;
            _nullableDatePicker.SelectionChangedAfterPopUpClosing += OnSelectionChangedAfterPopUpClosing;
        }

        public abstract void Update();

        public abstract void UpdateWithoutPropagation();

        public abstract void LoadData();

        public abstract void SetValue();

        public ICommand ClearCommand
        {
            get
            {
                // Built once on first access and cached, so every read returns the same command
                // instance.
                return _clearCommand ?? (_clearCommand = _commandFactory.CreateCommand(() =>
                {
                    _operation.UserAction(() =>
                    {
                        // The path is cleared both before and after broadcasting, so this clear
                        // starts the broadcast from an empty path and leaves none behind for the
                        // next user action.
                        _requestFormControllerService.ClearPath();
                        SetValue(null);
                        _requestFormControllerService.BroadcastTo(this, Dependents);
                        _requestFormControllerService.ClearPath();
                    });
                }));
            }
        }

        public bool IsMandatory
        {
            get { return _nullableDatePicker.IsMandatory; }
            // The action buttons depend on both the enabled and the mandatory flag, so each setter
            // refreshes them with the new value of its own flag and the picker's current value of
            // the other.
            set
            {
                _nullableDatePicker.IsMandatory = value;
                _requestFormRenderActionButtonsHelper.RefreshActionButtonsVisibility(_controlLayoutContainer, _nullableDatePicker, IsEnabled, value);
            }
        }

        public bool IsEnabled
        {
            get { return _nullableDatePicker.IsEnabled; }
            set
            {
                _nullableDatePicker.IsEnabled = value;
                _requestFormRenderActionButtonsHelper.RefreshActionButtonsVisibility(_controlLayoutContainer, _nullableDatePicker, value, IsMandatory);
            }
        }

        public bool IsValid
        {
            get { return _nullableDatePicker.IsValid; }
            set { _nullableDatePicker.IsValid = value; }
        }

        public DateTime? MinimumDate
        {
            get
            {
                return _nullableDatePicker.MinimumDate;
            }
            set
            {
                // A null minimum sets DateTime.MinValue, so the lower end of the picker is left
                // effectively open.
                if (value == null)
                {
                    _nullableDatePicker.MinimumDate = DateTime.MinValue;
                    return;
                }
                _nullableDatePicker.MinimumDate = value.Value;
            }
        }

        public DateTime? MaximumDate
        {
            get
            {
                return _nullableDatePicker.MaximumDate;
            }
            set
            {
                // A null maximum sets the upper limit to ten years after today's date, as
                // DateTime.Today reads it at the moment of assignment.
                if (value == null)
                {
                    _nullableDatePicker.MaximumDate = DateTime.Today.AddYears(10);
                    return;
                }
                _nullableDatePicker.MaximumDate = value.Value;
            }
        }

        public DateTime? GetValue()
        {
            return _nullableDatePicker.Date;
        }

        /// <summary>
        /// Applies a logic result to the control. The date is written only while the controller
        /// path is new, so on other paths the date the user sees stays as it is while the enabled,
        /// mandatory, range, validity and label values are still applied.
        /// </summary>
        public void RefreshView(DatePickerDto dto)
        {
            if (_requestFormControllerService.Path.IsNew)
            {
                SetValue(dto.Value);
            }
            IsEnabled = dto.IsEnabled;
            IsMandatory = dto.IsMandatory;
            MinimumDate = dto.MinimumDate;
            MaximumDate = dto.MaximumDate;
            IsValid = dto.IsValid;
            Label.SetValue(dto.Label);
        }

        string IRequestControl.AutomationId { get { return AutomationId; } set { AutomationId = value; } }

        public void SetValue(DateTime? value)
        {
            _nullableDatePicker.Date = value;
        }

        /// <summary>
        /// Virtual so that a subclass can replace the label text that SetLayout writes into Label.
        /// </summary>
        public virtual string GetCustomControlLabel()
        {
            return Label.GetValue();
        }

        public ValidationResult Validate()
        {
            // Passes true as the second argument when no date is selected; the validator decides
            // from the control and this flag whether the mandatory rule fails.
            return _requestMandatoryValidator.Validate(this, !_nullableDatePicker.Date.HasValue);
        }

        public void SetLayout()
        {
            // The label text is set first, then the picker and its action buttons go into the
            // inner container, and the container and label are laid out in one row with two
            // columns on this grid.
            Label.SetValue(GetCustomControlLabel());
            _requestFormRenderActionButtonsHelper.RenderContentWithActionButtons(this, _controlLayoutContainer, _nullableDatePicker);
            _resourceService.RenderOneRowTwoColumn(this, _controlLayoutContainer, Label);
        }

        public void Update(IAbstractDatePickerLogic logic)
        {
            // Reads the date before the logic runs so the broadcast can report whether the value
            // moved.
            var previousValue = GetValue();
            var dto = logic.Update();
            RefreshView(dto);
            // The change flag compares the old date with dto.Value, not with the picker's date
            // after RefreshView. When the path is not new the picker keeps its old date, but the
            // flag can still be true. Example: old date empty and dto.Value set gives true.
            _requestFormControllerService.BroadcastTo(this, Dependents, dto.IsDirty, ValueChanged(previousValue, dto.Value));
        }

        public void UpdateWithoutPropagation(IAbstractDatePickerLogic logic)
        {
            var previousValue = GetValue();
            var dto = logic.Update();

            // For a request that is not new, the date from the logic is replaced with the current
            // one, so only the state fields change and the user's date stays. Nothing is broadcast
            // to Dependents here.
            if (!_requestStateService.IsNew())
            {
                dto.Value = previousValue;
            }

            RefreshView(dto);
        }

        protected void SetControlState(RequestField requestField)
        {
            IsMandatory = requestField.IsMandatory;
        }
        private void OnUserTapped(object sender, EventArgs e)
        {
            // Records the date at tap time and resets the controller path before the popup opens,
            // so the close handler has a baseline to compare against.
            _previousValue = GetValue();
            _requestFormControllerService.ClearPath();
        }

        private void OnSelectionChangedAfterPopUpClosing(object sender, EventArgs e)
        {
            // Dependents are notified only when the date really changed. Example: the tap recorded
            // the 5th and the user picks the 5th again, so no broadcast happens.
            if (GetValue() != _previousValue)
            {
                _requestFormControllerService.BroadcastTo(this, Dependents);
            }
            _previousValue = null;
        }

        private bool ValueChanged(DateTime? previousValue, DateTime? actualValue)
        {
            // Compares as nullable dates: two nulls are equal, and null against any date counts as
            // changed.
            return actualValue != previousValue;
        }
    }
}
