using System.ComponentModel;

namespace ZalreTia.CommonNoninjectables.Enums;

/// <summary>
/// Mobile platforms, each with its own platform name as Description text.
/// </summary>
public enum Platform
{
    [Description("Android")] Android,
    [Description("iOS")] iOS,
}
