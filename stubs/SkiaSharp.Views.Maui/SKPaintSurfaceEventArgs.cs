// Stand-in for SkiaSharp.Views.Maui's SKPaintSurfaceEventArgs (package SkiaSharp.Views.Maui.Core), written for this build.
namespace SkiaSharp.Views.Maui;

public class SKPaintSurfaceEventArgs : EventArgs
{
    public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
    {
        Surface = surface;
        Info = info;
    }

    /// <summary>The surface to draw on; valid only during the event.</summary>
    public SKSurface Surface { get; }

    public SKImageInfo Info { get; }
}
