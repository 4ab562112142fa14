/*
 * Telerik numeric input whose increase and decrease buttons run commands built through
 * ICommandFactory and wrapped in IOperationHelper.UserAction. Each step changes Value by Step only
 * when the result stays within Minimum and Maximum and the control is editable. Disabling the
 * control also makes it read-only, and those commands then do nothing. SetZeroIfEmpty turns a
 * cleared value back into 0, and Precision rebuilds StringFormat.
 */
using CommonServiceLocator;
using ZalreTia.Interfaces;
using ZalreTia.ViewModel.Interfaces;
using System.Windows.Input;

namespace ZalreTia.Forms.Controls
{
    public class CustomRadNumericInput : RadNumericInput
    {
        protected readonly IOperationHelper _operation;

        private ICommandFactory _commandFactory;
        private ICommand _icreaseClickCommand;
        private ICommand _decreaseClickCommand;

        // [SetZeroIfEmpty] : After user manually deletes number in RadNumericInput, the value will appear empty even after closing and opening the control
        // [SetZeroIfEmpty] : NumericInput library issue.So, This property is used to overcome that issue
        public static BindableProperty SetZeroIfEmptyProperty = BindableProperty.Create("SetZeroIfEmpty", typeof(bool), typeof(CustomRadNumericInput), default(bool), BindingMode.OneWay, null, null);

        /// <summary>
        /// The default int.MinValue never fires the callback, so StringFormat is left alone until
        /// Precision is set to another value.
        /// </summary>
        public static BindableProperty PrecisionProperty = BindableProperty.Create(nameof(Precision), typeof(int), typeof(CustomRadNumericInput), int.MinValue, BindingMode.TwoWay, null, new BindableProperty.BindingPropertyChangedDelegate((bindableObject, oldValue, newValue) => ((CustomRadNumericInput)bindableObject).PrecisionPropertyChanged((int)oldValue, (int)newValue)));

        /// <summary>
        /// Initializes a new instance of the <see cref="ZalreTia.Forms.Controls.CustomRadNumericInput"/> class.
        /// </summary>
        public CustomRadNumericInput()
        {
            _commandFactory = ServiceLocator.Current.GetInstance<ICommandFactory>();
            _operation = ServiceLocator.Current.GetInstance<IOperationHelper>();

            ValueChanged += RadNumericInput_ValueChanged;

            // Reading these properties creates the commands lazily on first access and caches them
            // in the backing fields.
            IncreaseCommand = IcreaseClickCommand;
            DecreaseCommand = DecreaseClickCommand;
        }

        public ICommand IcreaseClickCommand => _icreaseClickCommand ??= _commandFactory.CreateCommand(() =>
        {
            _operation.UserAction(() =>
            {
                if (IsReadOnly || !IsEnabled)
                {
                    return;
                }

                // Steps that would pass the limit are dropped, not clamped: Value 9, Step 2,
                // Maximum 10 gives 11 > 10, so Value stays 9.
                if (Value + Step <= Maximum)
                {
                    Value += Step;
                }
            });
        });

        public ICommand DecreaseClickCommand => _decreaseClickCommand ??= _commandFactory.CreateCommand(() =>
        {
            _operation.UserAction(() =>
            {
                if (IsReadOnly || !IsEnabled)
                {
                    return;
                }

                // Same rule at the lower bound: Value 1, Step 2, Minimum 0 leaves Value at 1.
                if (Value - Step >= Minimum)
                {
                    Value -= Step;
                }
            });
        });

        public int Precision
        {
            get => (int)GetValue(PrecisionProperty);
            set => SetValue(PrecisionProperty, value);
        }

        public bool SetZeroIfEmpty
        {
            get => (bool)GetValue(SetZeroIfEmptyProperty);
            set => SetValue(SetZeroIfEmptyProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsEnabledProperty.PropertyName)
            {
                // Keeps read-only in step with enabled, which the step commands also check.
                IsReadOnly = !IsEnabled;
            }
        }

        private void RadNumericInput_ValueChanged(object sender, Telerik.Maui.Controls.NumericInput.ValueChangedEventArgs e)
        {
            if (SetZeroIfEmpty)
            {
                if (!e.NewValue.HasValue)
                {
                    // This assignment raises ValueChanged again, now with a value, so the handler
                    // stops there.
                    this.Value = 0;
                }
            }
        }

        private void PrecisionPropertyChanged(int oldValue, int newValue)
        {
            // For example, Precision 2 gives "{0:N2}", which shows 1234.5 as 1,234.50 in an
            // English culture.
            StringFormat = "{0:N" + newValue + "}";
        }
    }
}
