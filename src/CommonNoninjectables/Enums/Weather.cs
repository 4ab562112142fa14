using System.ComponentModel;

namespace ZalreTia.CommonNoninjectables.Enums;

/// <summary>
/// Each Description holds a translation group and key, e.g. group Mobile_TimeRecording with key
/// WeatherPage_Sunny. NotSet has neither.
/// </summary>
public enum Weather
{
    [Description("")] NotSet,
    [Description("group:Mobile_TimeRecording;key:WeatherPage_Sunny")] Sunny,
    [Description("group:Mobile_TimeRecording;key:WeatherPage_PartiallyCloudy")] PartiallyCloudy,
    [Description("group:Mobile_TimeRecording;key:WeatherPage_Cloudy")] Cloudy,
    [Description("group:Mobile_TimeRecording;key:WeatherPage_Rainy")] Rainy,
    [Description("group:Mobile_TimeRecording;key:WeatherPage_Windy")] Windy,
    [Description("group:Mobile_TimeRecording;key:WeatherPage_Snowy")] Snowy
}
