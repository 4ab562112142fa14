/*
 * Telerik time picker that takes its spinner header style and placeholder label style from the
 * merged dictionary whose Source is ControlTemplates.xaml, at the time its template is applied.
 * Each style is assigned only when its key exists and holds a Style; otherwise the control keeps
 * its default.
 */
using CommonServiceLocator;
using ZalreTia.Interfaces.Services;
using System.Linq;

namespace ZalreTia.Forms.Controls
{
    public class CustomRadTimePicker : RadTimePicker
    {
        private readonly ITranslationService _translationService;

        public CustomRadTimePicker()
        {
            _translationService = ServiceLocator.Current.GetInstance<ITranslationService>();
        }

        protected override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // With no merged dictionaries, or none with that exact Source, both styles are left
            // unchanged.
            if (Application.Current?.Resources.MergedDictionaries.Count > 0)
            {
                var controlTemplates = Application.Current.Resources.MergedDictionaries.FirstOrDefault(x => x.Source.OriginalString == @"Resources/Styles/ControlTemplates.xaml;assembly=ZalreTia");
                if (controlTemplates != null && controlTemplates.TryGetValue("spinnerHeaderStyle", out object spinnerHeaderStyle) && spinnerHeaderStyle is Style spinnerHeaderStyleStyle)
                {
                    SpinnerHeaderStyle = spinnerHeaderStyleStyle;
                }

                if (controlTemplates != null && controlTemplates.TryGetValue("placeholderLabelStyle", out object placeholderLabelStyle) && placeholderLabelStyle is Style placeholderLabelStyleStyle)
                {
                    PlaceholderLabelStyle = placeholderLabelStyleStyle;
                }
            }
        }
    }
}
