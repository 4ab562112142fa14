/*
 * A Label that sets FontFamily to the name held in Name on iOS only; other platforms keep their
 * default font. The second constructor also sets Text to the given string.
 */
using Microsoft.Maui.Controls;

namespace ZalreTia.Forms.Controls
{
    public class WeatherIconsLabel : Label
    {
        public static readonly string Name = "weathericons-regular";

        public WeatherIconsLabel()
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.FontFamily = Name;
            }
        }

        public WeatherIconsLabel(string label = null)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                this.FontFamily = Name;
            }

            this.Text = label;
        }
    }
}
