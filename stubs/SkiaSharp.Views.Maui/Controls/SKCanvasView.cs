// Stand-in for SkiaSharp.Views.Maui.Controls' SKCanvasView (package SkiaSharp.Views.Maui.Controls), written for this build.
// There is no screen here: InvalidateSurface paints onto an offscreen surface of the view's size in pixels,
// and whoever plays the finger hands touches to SendTouch.
namespace SkiaSharp.Views.Maui.Controls;

public class SKCanvasView : View
{
    public static readonly BindableProperty EnableTouchEventsProperty = BindableProperty.Create(
        nameof(EnableTouchEvents), typeof(bool), typeof(SKCanvasView), false);

    public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

    public event EventHandler<SKTouchEventArgs> Touch;

    /// <summary>When false, SendTouch does not raise Touch.</summary>
    public bool EnableTouchEvents
    {
        get => (bool)GetValue(EnableTouchEventsProperty);
        set => SetValue(EnableTouchEventsProperty, value);
    }

    /// <summary>The size in pixels of the last painted surface.</summary>
    public SKSize CanvasSize { get; private set; }

    /// <summary>
    /// Paints now: raises PaintSurface on a new surface of the view's size (Width/Height once laid out,
    /// else WidthRequest/HeightRequest) times the display density. A view with no size is not painted.
    /// </summary>
    public void InvalidateSurface()
    {
        var density = Density();
        var width = (int)Math.Round(Size(Width, WidthRequest) * density);
        var height = (int)Math.Round(Size(Height, HeightRequest) * density);
        if (width <= 0 || height <= 0)
        {
            CanvasSize = SKSize.Empty;
            return;
        }

        var info = new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul);
        using var surface = SKSurface.Create(info);
        CanvasSize = new SKSize(width, height);
        PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
    }

    /// <summary>A finger touches the canvas at <paramref name="location"/> (pixels). Returns Handled.</summary>
    public bool SendTouch(SKTouchAction action, SKPoint location)
    {
        if (!EnableTouchEvents)
            return false;

        var args = new SKTouchEventArgs(action, location);
        Touch?.Invoke(this, args);
        return args.Handled;
    }

    private static double Size(double laidOut, double requested) => laidOut > 0 ? laidOut : requested > 0 ? requested : 0;

    private static double Density()
    {
        // Plain net10.0 reports 0 unless a host sets a display: then one pixel per unit.
        var density = DeviceDisplay.MainDisplayInfo.Density;
        return density > 0 ? density : 1;
    }
}
