/*
 * Telerik button preset with the light icon font and zero padding. Its IsCollapsed property hides
 * the button or shows it again with a fade-in.
 */
using Telerik.Maui.Controls;

namespace ZalreTia.Forms.Controls
{
    public class FontAwesomeButton : RadButton
    {
        public static readonly BindableProperty IsCollapsedProperty =
             BindableProperty.Create(
                 propertyName: "IsCollapsed",
                     returnType: typeof(bool),
                     declaringType: typeof(FontAwesomeButton),
                     defaultValue: false, 
                     defaultBindingMode: BindingMode.OneWay,
                 propertyChanged: OnCollapsedChanged);


        public bool IsCollapsed
        {
            get => (bool)GetValue(IsCollapsedProperty);
            set => SetValue(IsCollapsedProperty, value);
        }


        public FontAwesomeButton()
        {
            FontFamily = FontAwesomeLabel._fontAwesomePro6Light;
            Padding = new Thickness(0);
        }

        /// <summary>
        /// The callback runs only on a change, and the default is false, so a button starts
        /// visible. Collapsing sets opacity to 0 at once and hides the button. Expanding makes it
        /// visible and fades opacity up to 1 over 400 ms.
        /// </summary>
        static void OnCollapsedChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (bindable is FontAwesomeButton fontAwesomeLabel)
            {
                if ((bool)newvalue)
                {
                    // FadeTo is not awaited, so IsVisible is set straight away, and the fade-in
                    // runs while the view is already visible.
                    fontAwesomeLabel.FadeTo(0, 0);
                    fontAwesomeLabel.IsVisible = false;
                }
                else
                {
                    fontAwesomeLabel.FadeTo(1, 400);
                    fontAwesomeLabel.IsVisible = true;
                }
            }
        }
    }
}
