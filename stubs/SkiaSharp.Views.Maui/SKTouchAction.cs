// Stand-in for SkiaSharp.Views.Maui's SKTouchAction (package SkiaSharp.Views.Maui.Core), written for this build.
namespace SkiaSharp.Views.Maui;

public enum SKTouchAction
{
    Pressed,
    Moved,
    Released,
    Cancelled,
}
