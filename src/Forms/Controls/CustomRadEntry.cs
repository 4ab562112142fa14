/*
 * Telerik entry whose background is yellow while it is mandatory and enabled, and transparent
 * otherwise. The colour is recomputed when IsMandatory or IsEnabled changes. The entered text
 * plays no part, so a filled mandatory entry stays yellow. Completing entry with the keyboard's
 * return action hides the keyboard through IKeyboardHelper.
 */
using CommonServiceLocator;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Forms.Controls
{
    public class CustomRadEntry : RadEntry
    {
        public static readonly BindableProperty IsMandatoryProperty = BindableProperty.Create(nameof(IsMandatory), typeof(bool), typeof(CustomRadEntry), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindableObject, oldValue, newValue) => ((CustomRadEntry)bindableObject).IsMandatoryPropertyChanged((bool)oldValue, (bool)newValue));

        private readonly ITranslationService _translationService;

        public CustomRadEntry()
        {
            _translationService = ServiceLocator.Current.GetInstance<ITranslationService>();
            // Completed is raised by the keyboard's return or done action.
            Completed += OnCompleted;
        }

        public bool IsMandatory
        {
            get => (bool)GetValue(IsMandatoryProperty);
            set => SetValue(IsMandatoryProperty, value);
        }

        private void IsMandatoryPropertyChanged(bool oldValue, bool newValue)
        {
            SetBackground();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsEnabledProperty.PropertyName)
            {
                SetBackground();
            }
        }

        /// <summary>
        /// Unlike the other controls here, no placeholder is set; only the background follows
        /// IsMandatory.
        /// </summary>
        private void SetBackground()
        {
            // Background color
            BackgroundColor = IsMandatory && IsEnabled ? MauiConsts.Colors.LightYellow.Color : MauiConsts.Colors.Transparent.Color;
        }

        /// <summary>
        /// Hide keyboard when click on "Done" button
        /// </summary>
        private void OnCompleted(object sender, EventArgs e)
        {
            // The helper is resolved on each completion rather than stored.
            var keyboardHelper = ServiceLocator.Current.GetInstance<IKeyboardHelper>();
            keyboardHelper.HideKeyboard();
        }
    }
}
