/*
 * Extends the Telerik date picker with required-field styling, a validity flag that colours the
 * border, and templates taken from application resources. RaiseUserTappedEvent sets
 * _popUpIsOpened, and the next Date change raises SelectionChangedAfterPopUpClosing and clears the
 * flag. Any Date or IsEnabled change restyles the control and resets it to valid. Styling depends
 * only on IsMandatory, IsEnabled and whether Date has a value.
 */
using CommonServiceLocator;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;
using System.Linq;
using Platform = ZalreTia.CommonNoninjectables.Enums.Platform;

namespace ZalreTia.Forms.Controls
{
    public class CustomRadDatePicker : RadDatePicker
    {
        public static readonly BindableProperty IsMandatoryProperty = BindableProperty.Create(nameof(IsMandatory), typeof(bool), typeof(CustomRadDatePicker), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindableObject, oldValue, newValue) => ((CustomRadDatePicker)bindableObject).IsMandatoryPropertyChanged((bool)oldValue, (bool)newValue));

        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(CustomRadDatePicker), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindableObject, oldValue, newValue) => ((CustomRadDatePicker)bindableObject).IsValidPropertyChanged((bool)newValue));

        private readonly ITranslationService _translationService;
        private readonly IDeviceHelper _deviceHelper;
        private bool _popUpIsOpened = false;

        public CustomRadDatePicker()
        {
            _translationService = ServiceLocator.Current.GetInstance<ITranslationService>();
            _deviceHelper = ServiceLocator.Current.GetInstance<IDeviceHelper>();
            Placeholder = string.Empty;

            // Set Highlighted date to current date when Date is empty - https://www.telerik.com/forums/datepicker-not-highlighting-default-date
            if (Date is null && DateTime.Today >= MinimumDate && DateTime.Today <= MaximumDate)
            {
                DefaultHighlightedDate = DateTime.Today;
            }

            HeightRequest = 40;
            // The bindable default is false, so this assignment fires IsValidPropertyChanged and
            // sets the valid border colour.
            IsValid = true;
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (Application.Current?.Resources.MergedDictionaries.Count > 0)
            {
                // The dictionary is found by its exact Source string. Each template or style below
                // is applied only when its key exists with the right type; otherwise the control's
                // own default stays.
                var controlTemplates = Application.Current.Resources.MergedDictionaries.FirstOrDefault(x => x.Source.OriginalString == @"Resources/Styles/ControlTemplates.xaml;assembly=ZalreTia");
                if (controlTemplates != null && controlTemplates.TryGetValue("placeholderTemplate", out object placeholderTemplate) && placeholderTemplate is ControlTemplate placeholderControlTemplate)
                {
                    PlaceholderTemplate = placeholderControlTemplate;
                }

                if (controlTemplates != null && controlTemplates.TryGetValue("displayTemplate", out object displayTemplate) && displayTemplate is ControlTemplate displayControlTemplate)
                {
                    DisplayTemplate = displayControlTemplate;
                }

                if (controlTemplates != null && controlTemplates.TryGetValue("spinnerHeaderStyle", out object spinnerHeaderStyle) && spinnerHeaderStyle is Style spinnerHeaderStyleStyle)
                {
                    SpinnerHeaderStyle = spinnerHeaderStyleStyle;
                }
            }
        }

        public event EventHandler UserTapped;

        public event EventHandler SelectionChangedAfterPopUpClosing;

        public bool IsMandatory
        {
            get => (bool)GetValue(IsMandatoryProperty);
            set => SetValue(IsMandatoryProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        /// <summary>
        /// Meant to be called from outside when the user opens the picker; it arms the flag that
        /// OnPropertyChanged checks on the next Date change.
        /// </summary>
        public void RaiseUserTappedEvent()
        {
            _popUpIsOpened = true;
            UserTapped?.Invoke(this, EventArgs.Empty);
        }

        private void IsMandatoryPropertyChanged(bool oldValue, bool newValue)
        {
            SetBackgroundAndPlaceholder();
        }

        private void IsValidPropertyChanged(bool value)
        {
            // A disabled picker keeps its current border colour.
            if (!IsEnabled)
            {
                return;
            }

            // Valid gives Gray on Android and SuperLightGray on other platforms; invalid gives
            // Red.
            BorderColor = value ? _deviceHelper.Platform == Platform.Android ? MauiConsts.Colors.Gray.Color : MauiConsts.Colors.SuperLightGray.Color : MauiConsts.Colors.Red.Color;
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == DateProperty.PropertyName || propertyName == IsEnabledProperty.PropertyName)
            {
                SetBackgroundAndPlaceholder();
                // Any date or enabled change resets IsValid and the border to the valid colour.
                IsValid = true;
                // An explicit call is needed because, when IsValid is already true, SetValue fires
                // no callback, so the border would not be refreshed, for example after
                // re-enabling.
                IsValidPropertyChanged(true);
            }

            // no DateProperty changes if date is already selected
            if (propertyName == DateProperty.PropertyName && _popUpIsOpened)
            {
                // The flag is cleared before raising the event, so a Date change made by a handler
                // does not raise it again.
                _popUpIsOpened = false;
                SelectionChangedAfterPopUpClosing?.Invoke(this, EventArgs.Empty);
            }
        }

        private void SetBackgroundAndPlaceholder()
        {
            // Background color
            BackgroundColor = IsMandatory && IsEnabled && !Date.HasValue ? MauiConsts.Colors.LightYellow.Color : MauiConsts.Colors.Transparent.Color;

            // Placeholder
            Placeholder = IsMandatory && IsEnabled && !Date.HasValue ? _translationService.GetText("group:Mobile_Main;key:ControlMandatory_IsRequired") : string.Empty;
        }
    }
}
