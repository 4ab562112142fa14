/*
 * Holds six named one-character strings from the Unicode private-use range. What each one displays
 * depends on the font of the text that shows it.
 */
namespace ZalreTia.Forms.Controls
{
    public static class WeatherIcon
    {
        public static readonly string WiDaySunny    = "\uf00d";
        public static readonly string WiDayCloudy   = "\uf002";
        public static readonly string WiCloudy      = "\uf013";
        public static readonly string WiRain        = "\uf019";
        public static readonly string WiCloudyWindy = "\uf012";
        public static readonly string WiSnow        = "\uf01B";
    }
}
