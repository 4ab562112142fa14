/*
 * Label that formats numeric text for the UI culture. A value arriving through its own
 * TextProperty is passed, together with Format, to the culture format helper, and the helper's
 * result is written to the inherited Text that the label displays.
 */
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.Forms.Controls
{
    public class DecimalLabel : Label
    {
        private IUiCultureFormatHelper _uiCultureFormatHelper;
        /// <summary>
        /// This field hides Label.TextProperty under the same name. Its change callback starts the
        /// formatting, while the formatted value is stored in the base Text property.
        /// </summary>
        public static BindableProperty TextProperty = BindableProperty.Create("Text",
                typeof(string),
                typeof(DecimalLabel),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindableObject, oldValue, newValue) => { ((DecimalLabel)bindableObject).TextPropertyChanged((string)oldValue, (string)newValue); });
        public static BindableProperty FormatProperty = BindableProperty.Create("Format",
                typeof(string),
                typeof(DecimalLabel),
                defaultValue: "N2",
                defaultBindingMode: BindingMode.OneWay);

        public DecimalLabel()
        {
            _uiCultureFormatHelper = CommonServiceLocator.ServiceLocator.Current.GetInstance<IUiCultureFormatHelper>();
        }

        public string Format
         {
             get { return (string)GetValue(FormatProperty); }
             set { SetValue(FormatProperty, value); }
         }

        private void TextPropertyChanged(string oldValue, string newValue)
        {
            // Format is read only at this point, so changing Format later does not reformat text
            // that is already shown. Format defaults to "N2".
            Text = _uiCultureFormatHelper.GetStringValueWithCultureFormat(newValue, Format);
        }

    }
}
