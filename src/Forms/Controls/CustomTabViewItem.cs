/*
 * Tab item whose icon is a font glyph. The constructor installs a FontImageSource in the icon
 * font, and the Glyph property copies each new glyph into that source.
 */
using Telerik.Maui.Controls;

namespace ZalreTia.Forms.Controls
{
    public class CustomTabViewItem : TabViewItem
    {
        private string _glyph;
        public CustomTabViewItem()
        {
            // If the "gray" resource is missing, font stays null, the cast yields null and the
            // dark gray fallback colour is used instead.
            Application.Current.Resources.TryGetValue("gray", out var font);
            ImageSource = new FontImageSource
                {
                    FontFamily = FontAwesomeLabel._fontAwesomePro6Light,
                    FontAutoScalingEnabled = true,
                    Color = (Color)font ?? MauiConsts.Colors.DarkGray.Color
                };
        }

        public string Glyph
        {
            get { return _glyph; }
            set
            {
                // Assigning the same glyph again returns early, so no change notification is
                // raised and the image source is left as it is.
                if (value == _glyph) return;

                _glyph = value;
                OnPropertyChanged("Glyph");

                if (ImageSource is FontImageSource source)
                    source.Glyph = value;
            }
        }
    }

}
