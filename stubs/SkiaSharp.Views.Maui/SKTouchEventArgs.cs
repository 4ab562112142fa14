// Stand-in for SkiaSharp.Views.Maui's SKTouchEventArgs (package SkiaSharp.Views.Maui.Core), written for this build.
namespace SkiaSharp.Views.Maui;

public class SKTouchEventArgs : EventArgs
{
    public SKTouchEventArgs(SKTouchAction actionType, SKPoint location)
    {
        ActionType = actionType;
        Location = location;
    }

    public SKTouchAction ActionType { get; }

    /// <summary>Where the finger is, in canvas pixels.</summary>
    public SKPoint Location { get; }

    /// <summary>Set by a handler that used the touch.</summary>
    public bool Handled { get; set; }
}
