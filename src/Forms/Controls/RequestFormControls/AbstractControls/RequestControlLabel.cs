/*
 * Plain MAUI label serving as a request control's caption, read and written through
 * IRequestControlLabel.
 */
using Microsoft.Maui.Controls;
using ZalreTia.Interfaces.Request.Controls;

namespace ZalreTia.Forms.Controls.RequestFormControls.AbstractControls
{
    public class RequestControlLabel : Label, IRequestControlLabel
    {
        public RequestControlLabel()
        {

        }

        public RequestControlLabel(string text)
        {
            Text = text;
        }

        #region IRequestControlLabel

        public string GetValue() => Text;

        /// <summary>
        /// Null or empty text is ignored and the current caption kept, so this setter can never
        /// blank the label.
        /// </summary>
        public void SetValue(string text)
        {
            if(!string.IsNullOrEmpty(text))
            {
                Text = text;
            }
        }

        #endregion
    }
}
