// Stand-in for Telerik UI for MAUI, written for this build (not the published library).
// RadNumericInput: a nullable number kept within [Minimum, Maximum], stepped by its Increase and
// Decrease commands; NumericInputEntry is the entry type the app styles.
using System.Windows.Input;
using NumericValueChangedEventArgs = Telerik.Maui.Controls.NumericInput.ValueChangedEventArgs;

namespace Telerik.Maui.Controls
{
    public class RadNumericInput : View
    {
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double?), typeof(RadNumericInput), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((RadNumericInput)b).OnValueChanged((double?)o, (double?)n),
                coerceValue: (b, v) => ((RadNumericInput)b).Clamp((double?)v));

        public static readonly BindableProperty MinimumProperty =
            BindableProperty.Create(nameof(Minimum), typeof(double), typeof(RadNumericInput), double.MinValue,
                propertyChanged: (b, o, n) => ((RadNumericInput)b).ClampValue());

        public static readonly BindableProperty MaximumProperty =
            BindableProperty.Create(nameof(Maximum), typeof(double), typeof(RadNumericInput), double.MaxValue,
                propertyChanged: (b, o, n) => ((RadNumericInput)b).ClampValue());

        public static readonly BindableProperty StepProperty =
            BindableProperty.Create(nameof(Step), typeof(double), typeof(RadNumericInput), 1d);

        public static readonly BindableProperty IsReadOnlyProperty =
            BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(RadNumericInput), false);

        public static readonly BindableProperty StringFormatProperty =
            BindableProperty.Create(nameof(StringFormat), typeof(string), typeof(RadNumericInput));

        public static readonly BindableProperty IncreaseCommandProperty =
            BindableProperty.Create(nameof(IncreaseCommand), typeof(ICommand), typeof(RadNumericInput),
                defaultValueCreator: b => new Command(() => ((RadNumericInput)b).StepBy(1)));

        public static readonly BindableProperty DecreaseCommandProperty =
            BindableProperty.Create(nameof(DecreaseCommand), typeof(ICommand), typeof(RadNumericInput),
                defaultValueCreator: b => new Command(() => ((RadNumericInput)b).StepBy(-1)));

        public event EventHandler<NumericValueChangedEventArgs> ValueChanged;

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double Step
        {
            get => (double)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>Format of the shown value, e.g. "{0:N2}"; null shows the number as it is.</summary>
        public string StringFormat
        {
            get => (string)GetValue(StringFormatProperty);
            set => SetValue(StringFormatProperty, value);
        }

        /// <summary>Run by the increase button; by default adds Step (within Maximum).</summary>
        public ICommand IncreaseCommand
        {
            get => (ICommand)GetValue(IncreaseCommandProperty);
            set => SetValue(IncreaseCommandProperty, value);
        }

        /// <summary>Run by the decrease button; by default subtracts Step (within Minimum).</summary>
        public ICommand DecreaseCommand
        {
            get => (ICommand)GetValue(DecreaseCommandProperty);
            set => SetValue(DecreaseCommandProperty, value);
        }

        /// <summary>The value as the control shows it, formatted with StringFormat.</summary>
        public string DisplayText => Value is double value
            ? (string.IsNullOrEmpty(StringFormat) ? value.ToString() : string.Format(StringFormat, value))
            : string.Empty;

        private void StepBy(int direction)
        {
            if (IsReadOnly || !IsEnabled)
            {
                return;
            }

            Value = (Value ?? 0) + direction * Step;
        }

        // BindableObject.CoerceValue runs the coerce callback but keeps the old value, so a new
        // Minimum or Maximum brings Value into range here.
        private void ClampValue()
        {
            var clamped = Clamp(Value);
            if (clamped != Value)
            {
                Value = clamped;
            }
        }

        private double? Clamp(double? value)
        {
            if (value is not double v)
            {
                return null;
            }

            return Math.Min(Math.Max(v, Minimum), Maximum);
        }

        private void OnValueChanged(double? oldValue, double? newValue)
        {
            ValueChanged?.Invoke(this, new NumericValueChangedEventArgs(oldValue, newValue));
        }
    }

    /// <summary>The text entry inside a numeric input (the app gives it an implicit Style).</summary>
    public class NumericInputEntry : Entry
    {
    }
}

namespace Telerik.Maui.Controls.NumericInput
{
    public class ValueChangedEventArgs : EventArgs
    {
        public ValueChangedEventArgs(double? oldValue, double? newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public double? OldValue { get; }

        public double? NewValue { get; }
    }
}
