/*
 * Toolbar item that starts with an icon-font FontImageSource as its icon and writes each new Glyph
 * into that source.
 */
namespace ZalreTia.Forms.Controls
{
    public class CustomToolBarItem : ToolbarItem
    {
        private string _glyph;

        public CustomToolBarItem()
        {
            IconImageSource = new FontImageSource
                {
                    FontFamily = FontAwesomeLabel._fontAwesomePro6Light,
                    FontAutoScalingEnabled = true
                };
        }

        public string Glyph
        { 
            get { return _glyph; } 
            set
            {
                if (value == _glyph) return;

                _glyph = value;
                OnPropertyChanged("Glyph");

                // If IconImageSource has been replaced by another kind of source, the glyph is
                // still stored and announced but is no longer drawn.
                if (IconImageSource is FontImageSource source)
                    source.Glyph = value;
            }
        }
    }
}
