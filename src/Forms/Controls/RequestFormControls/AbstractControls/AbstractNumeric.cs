/*
 * Gives request-form controls that hold one number their shared behaviour, built on a numeric
 * input with increase and decrease buttons. The constructor resolves services, hooks focus events
 * and binds the step commands, which are created lazily once and then reused. Manual changes
 * follow one order: ClearPath on focus or before a step, then BroadcastTo the Dependents after a
 * step or when focus leaves. Logic-driven refreshes go through Update, which compares old and new
 * values before broadcasting, or UpdateWithoutPropagation, which keeps the current value and
 * broadcasts nothing.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Command;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Request.Validation;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.Forms.Interfaces;
using ZalreTia.ViewModel.Interfaces;
using System.Collections.Generic;
using System.Windows.Input;

namespace ZalreTia.Forms.Controls.RequestFormControls.AbstractControls
{
    public abstract class AbstractNumeric : Grid, IRequestNumeric
    {
        #region [01 Dependecy Injection Services]

        protected IRequestStateService _requestStateService;
        protected IRequestFormControllerService _requestFormControllerService;
        protected IAppDataContainer _data;
        protected IRequestService _requestService;
        protected IRequestMandatoryValidator _requestMandatoryValidator;
        protected IUnitConversionHelper _unitConversionHelper;
        private readonly IResourceService _resourceService;
        private ICommandFactory _commandFactory;
        private ICommand _icreaseClickCommand;
        private ICommand _decreaseClickCommand;
        protected readonly IOperationHelper _operation;

        #endregion [01 Dependecy Injection Services]

        #region [02 Abstract Methods]

        public abstract double GetValue();
        public abstract void Update();
        public abstract void UpdateWithoutPropagation();
        public abstract void LoadData();
        public abstract void SetValue(double value);

        #endregion [02 Abstract Methods]

        private readonly Grid _controlLayoutContainer = new Grid();
        private readonly CustomRadNumericInput _entry = new CustomRadNumericInput();

        protected AbstractNumeric()
        {
            _requestStateService = ServiceLocator.Current.GetInstance<IRequestStateService>();
            _requestFormControllerService = ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
            _data = ServiceLocator.Current.GetInstance<IAppDataContainer>();
            _requestService = ServiceLocator.Current.GetInstance<IRequestService>();
            _requestMandatoryValidator = ServiceLocator.Current.GetInstance<IRequestMandatoryValidator>();
            _resourceService = ServiceLocator.Current.GetInstance<IResourceService>();
            _unitConversionHelper = ServiceLocator.Current.GetInstance<IUnitConversionHelper>();
            _commandFactory = ServiceLocator.Current.GetInstance<ICommandFactory>();
            _operation = ServiceLocator.Current.GetInstance<IOperationHelper>();
            
            _entry.AutomationId = "AbstractNumeric";
            _entry.Focused += EntryOnFocused;
            _entry.Unfocused += EntryOnUnfocused;
            // Reading the command properties here creates both commands through _commandFactory,
            // so these lines must stay after it is resolved above, or the factory would still be
            // null.
            _entry.IncreaseCommand = IcreaseClickCommand;
            _entry.DecreaseCommand = DecreaseClickCommand;
            
        }

        /// <summary>
        /// Each press runs inside _operation.UserAction, named after the command. Nothing happens
        /// when the input is read-only or disabled, or when a step would pass Maximum: with Value
        /// 4, Step 1 and Maximum 5 the value becomes 5, and a press at 5 does nothing. A null Value
        /// makes the sum null, so the comparison is false and no step is taken.
        /// </summary>
        public ICommand IcreaseClickCommand => _icreaseClickCommand ??= _commandFactory.CreateCommand(() =>
        {
            _operation.UserAction(() =>
            {
                if (_entry.IsReadOnly || !_entry.IsEnabled)
                {
                    return;
                }

                if (_entry.Value + _entry.Step <= _entry.Maximum)
                {
                    _requestFormControllerService.ClearPath();
                    _entry.Value = _entry.Value + _entry.Step;
                    _requestFormControllerService.BroadcastTo(this, Dependents);
                }

            }, nameof(IcreaseClickCommand));
        });

        /// <summary>
        /// Mirrors the increase command against Minimum: with Value 1, Step 1 and Minimum 0 the
        /// value becomes 0, and a further press does nothing.
        /// </summary>
        public ICommand DecreaseClickCommand => _decreaseClickCommand ??= _commandFactory.CreateCommand(() =>
        {
            _operation.UserAction(() =>
            {
                if (_entry.IsReadOnly || !_entry.IsEnabled)
                {
                    return;
                }

                if (_entry.Value - _entry.Step >= _entry.Minimum)
                {
                    _requestFormControllerService.ClearPath();
                    _entry.Value = _entry.Value - _entry.Step;
                    _requestFormControllerService.BroadcastTo(this, Dependents);
                }
            }, nameof(DecreaseClickCommand));
        });

        #region [03 IRequestControl Properties]

        public RequestFormDatabaseField FieldType { get; set; }
        public List<RequestFormDatabaseField> Dependents { get; set; }
        public IRequestControlLabel Label { get; set; }
        public IRequestControlGroupHeaderLabel ParentGroupHeaderLabel { get; set; }
        public bool IsMandatory { get; set; }

        public int Precision
        {
            get => _entry.Precision;
            set => _entry.Precision = value;
        }

        /// <summary>
        /// A null input value reads as 0 through GetValueOrDefault.
        /// </summary>
        public new double Value
        {
            get => _entry.Value.GetValueOrDefault();
            set => _entry.Value = value;
        }

        public bool IsEnabled
        {
            get => _entry.IsEnabled;
            set => _entry.IsEnabled = value;
        }

        /// <summary>
        /// Setting visibility also calls UpdateVisibility on ParentGroupHeaderLabel, so that label
        /// must be assigned before this setter or RefreshView runs.
        /// </summary>
        public new bool IsVisible
        {
            get => base.IsVisible;
            set
            {
                base.IsVisible = value;
                ParentGroupHeaderLabel.UpdateVisibility();
            }
        }

        #endregion [03 IRequestControl Properties]

	    #region [04 IRequestControl Methods]

        /// <summary>
        /// Sets the number through the subclass's SetValue, then enabled state, then visibility,
        /// which also updates the group header.
        /// </summary>
        public void RefreshView(NumericDto dto)
        {
            SetValue(dto.Value);
            IsEnabled = dto.IsEnabled;
            IsVisible = dto.IsVisible;
        }

        /// <summary>
        /// Always valid, even when IsMandatory is set and the value is 0.
        /// </summary>
        public ValidationResult Validate()
        {
            return ValidationResult.ValidResult;
        }

        /// <summary>
        /// Unlike the other two controls' two-row layout, RenderOneRowTwoColumn places the input
        /// grid and Label in a single row.
        /// </summary>
        public void SetLayout()
        {
            _controlLayoutContainer.Children.Add(_entry);
            _controlLayoutContainer.HorizontalOptions = LayoutOptions.Fill;
            _resourceService.RenderOneRowTwoColumn(this, _controlLayoutContainer, Label);
        }

        /// <summary>
        /// The previous value comes from the subclass's GetValue before RefreshView calls SetValue,
        /// so the broadcast can report whether the logic changed the number.
        /// </summary>
        public void Update(IAbstractNumericLogic logic)
        {
            double previousValue = GetValue();
            NumericDto dto = logic.Update();
            RefreshView(dto);
            _requestFormControllerService.BroadcastTo(this, Dependents, dto.IsDirty, ValueChanged(previousValue, dto.Value));
        }

        /// <summary>
        /// Applies enabled state and visibility from the logic but writes the current value back,
        /// and broadcasts nothing.
        /// </summary>
        public void UpdateWithoutPropagation(IAbstractNumericLogic logic)
        {
            double previousValue = GetValue();
            NumericDto dto = logic.Update();
            dto.Value = previousValue;
            RefreshView(dto);
        }

        #endregion [04 IRequestControl Methods]

        #region [05 Events]

        private void EntryOnFocused(object sender, FocusEventArgs e)
        {
            _requestFormControllerService.ClearPath();
        }

        /// <summary>
        /// Leaving the input broadcasts to Dependents without dirty or changed flags, whether or
        /// not the value changed.
        /// </summary>
        private void EntryOnUnfocused(object sender, FocusEventArgs e)
        {
            _requestFormControllerService.BroadcastTo(this, Dependents);
        }

        #endregion [05 Events]

        #region [06 Helpers]

        /// <summary>
        /// Exact double comparison with no tolerance: 2.5 against 2.5 is unchanged, and 2.5 against
        /// 2.6 is a change.
        /// </summary>
        private bool ValueChanged(double previousValue, double actualValue)
        {
            return (previousValue != actualValue);
        }
        
        #endregion [06 Helpers]
    }
}
