/*
 * Adds a required-field look to an Editor. When IsMandatory is set and the editor is enabled and
 * empty, it gets a light yellow background and a translated placeholder; otherwise it is
 * transparent with no placeholder. The look is recomputed whenever IsMandatory, Text or IsEnabled
 * changes. The translation service is resolved once, in the constructor, so it must be registered
 * with the service locator before an editor is created.
 */
using CommonServiceLocator;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Forms.Controls
{
    public class MultilineEditor : Microsoft.Maui.Controls.Editor
    {
        public static readonly BindableProperty IsMandatoryProperty      = BindableProperty.Create(nameof(IsMandatory), typeof(bool), typeof(MultilineEditor), null, propertyChanged: (bindableObject, oldValue, newValue) => ((MultilineEditor)bindableObject).IsMandatoryPropertyChanged((bool)oldValue, (bool)newValue));
        private readonly ITranslationService         _translationService;

        public MultilineEditor()
        {
            _translationService = ServiceLocator.Current.GetInstance<ITranslationService>();
        }

        public bool IsMandatory
        {
            get
            {
                return (bool)GetValue(IsMandatoryProperty);
            }
            set
            {
                SetValue(IsMandatoryProperty, value);
            }
        }

        /// <summary>
        /// The old value is not needed; any change of the flag re-evaluates the look.
        /// </summary>
        private void IsMandatoryPropertyChanged(bool oldValue, bool newValue)
        {
            SetBackground();   
        }

        private void SetBackground()
        {
            // All three conditions must hold. For example, with IsMandatory true, the editor
            // enabled and Text "", the editor shows yellow with the hint; typing one character
            // turns it transparent with an empty placeholder.
            BackgroundColor = IsMandatory && IsEnabled && string.IsNullOrEmpty(Text) ? MauiConsts.Colors.LightYellow.Color : MauiConsts.Colors.Transparent.Color;
            Placeholder     = IsMandatory && IsEnabled && string.IsNullOrEmpty(Text) ? _translationService.GetText("group:Mobile_Main;key:ControlMandatory_IsRequired") : string.Empty;
        }

        /// <summary>
        /// The base call runs first so bindings see the change; this override catches the inherited
        /// Text and IsEnabled changes without per-property callbacks.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == TextProperty.PropertyName ||
                propertyName == IsEnabledProperty.PropertyName)
            {
                SetBackground();
            }
        }
    }
}
