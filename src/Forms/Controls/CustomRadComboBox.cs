/*
 * Adds required-field styling and an after-close selection event to the Telerik combo box.
 * SetBackgroundAndPlaceholder turns the box yellow and shows the translated required text while it
 * is mandatory, enabled and has no selection. It reruns when IsMandatory, SelectedItem or
 * IsEnabled changes. Closing the drop-down sets _dropDownIsClosing; the next SelectionChanged
 * raises SelectionChangedAfterDropDownClosing and clears the flag. If the drop-down closes without
 * a change, the flag stays set until some later selection change.
 */
using CommonServiceLocator;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Forms.Controls
{
    public class CustomRadComboBox : RadComboBox
    {
        public static readonly BindableProperty IsMandatoryProperty = BindableProperty.Create(nameof(IsMandatory), typeof(bool), typeof(CustomRadComboBox), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindableObject, oldValue, newValue) => ((CustomRadComboBox)bindableObject).IsMandatoryPropertyChanged((bool)oldValue, (bool)newValue));

        private readonly ITranslationService _translationService;
        /// <summary>
        /// Set in OnPropertyChanged when IsDropDownOpen turns false, and consumed by
        /// CustomRadComboBox_SelectionChanged.
        /// </summary>
        private bool _dropDownIsClosing = false;

        public CustomRadComboBox()
        {
            _translationService = ServiceLocator.Current.GetInstance<ITranslationService>();
            SelectionChanged += CustomRadComboBox_SelectionChanged;
        }

        public event EventHandler SelectionChangedAfterDropDownClosing;

        public bool IsMandatory
        {
            get => (bool)GetValue(IsMandatoryProperty);
            set => SetValue(IsMandatoryProperty, value);
        }

        private void CustomRadComboBox_SelectionChanged(object sender, ComboBoxSelectionChangedEventArgs e)
        {
            // Selection changes made while the flag is clear, for example from a binding, raise no
            // extra event.
            if (_dropDownIsClosing)
            {
                SelectionChangedAfterDropDownClosing?.Invoke(this, EventArgs.Empty);
                _dropDownIsClosing = false;
            }
        }

        private void IsMandatoryPropertyChanged(bool oldValue, bool newValue)
        {
            SetBackgroundAndPlaceholder();
        }

        /// <summary>
        /// The background and placeholder use the same condition, so the yellow box and the
        /// required text always appear together.
        /// </summary>
        private void SetBackgroundAndPlaceholder()
        {
            // Background color
            BackgroundColor = IsMandatory && IsEnabled && SelectedItem == null ? MauiConsts.Colors.LightYellow.Color : MauiConsts.Colors.Transparent.Color;

            // Placeholder
            Placeholder = IsMandatory && IsEnabled && SelectedItem == null ? _translationService.GetText("group:Mobile_Main;key:ControlMandatory_IsRequired") : string.Empty;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SelectedItemProperty.PropertyName || propertyName == IsEnabledProperty.PropertyName)
            {
                SetBackgroundAndPlaceholder();
            }

            // no SelectionChanged event if a new selection is equal to current selection
            if (propertyName == IsDropDownOpenProperty.PropertyName && !IsDropDownOpen)
            {
                // The flag is set on every close, even one with no new selection.
                _dropDownIsClosing = true;
            }
        }
    }
}
