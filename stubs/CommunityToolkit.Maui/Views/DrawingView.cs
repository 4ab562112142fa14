// Stand-in for CommunityToolkit.Maui's DrawingView (package CommunityToolkit.Maui), written for this build.
// There is no touch screen here: whoever plays the finger hands a finished stroke to OnDrawingLineCompleted.
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core;
using SkiaSharp;

namespace CommunityToolkit.Maui.Views;

/// <summary>A drawing pad that keeps its strokes in <see cref="Lines"/>.</summary>
public class DrawingView : View
{
    public static readonly BindableProperty LinesProperty = BindableProperty.Create(
        nameof(Lines), typeof(ObservableCollection<IDrawingLine>), typeof(DrawingView), defaultBindingMode: BindingMode.TwoWay,
        defaultValueCreator: _ => new ObservableCollection<IDrawingLine>());

    public static readonly BindableProperty IsMultiLineModeEnabledProperty = BindableProperty.Create(
        nameof(IsMultiLineModeEnabled), typeof(bool), typeof(DrawingView), false);

    public static readonly BindableProperty ShouldClearOnFinishProperty = BindableProperty.Create(
        nameof(ShouldClearOnFinish), typeof(bool), typeof(DrawingView), false);

    /// <summary>Raised after a stroke is finished (and added to <see cref="Lines"/>).</summary>
    public event EventHandler<DrawingLineCompletedEventArgs> DrawingLineCompleted;

    public ObservableCollection<IDrawingLine> Lines
    {
        get => (ObservableCollection<IDrawingLine>)GetValue(LinesProperty);
        set => SetValue(LinesProperty, value);
    }

    /// <summary>When false, a new stroke replaces the ones before it.</summary>
    public bool IsMultiLineModeEnabled
    {
        get => (bool)GetValue(IsMultiLineModeEnabledProperty);
        set => SetValue(IsMultiLineModeEnabledProperty, value);
    }

    /// <summary>When true, the strokes are cleared once DrawingLineCompleted has run.</summary>
    public bool ShouldClearOnFinish
    {
        get => (bool)GetValue(ShouldClearOnFinishProperty);
        set => SetValue(ShouldClearOnFinishProperty, value);
    }

    /// <summary>
    /// What the platform view does when the finger lifts: keeps the stroke, raises
    /// DrawingLineCompleted, and clears the pad if ShouldClearOnFinish.
    /// </summary>
    public void OnDrawingLineCompleted(IDrawingLine line)
    {
        ArgumentNullException.ThrowIfNull(line);
        var lines = Lines ??= new ObservableCollection<IDrawingLine>();
        if (!IsMultiLineModeEnabled)
            lines.Clear();
        lines.Add(line);

        DrawingLineCompleted?.Invoke(this, new DrawingLineCompletedEventArgs(line));

        if (ShouldClearOnFinish)
            lines.Clear();
    }

    /// <summary>
    /// Draws <paramref name="lines"/> (view coordinates) on <paramref name="background"/> into a PNG of
    /// <paramref name="imageSize"/>. A size that is not positive (a view not laid out yet) is taken
    /// from the extent of the lines. The stream is a MemoryStream at position 0.
    /// </summary>
    public static Task<Stream> GetImageStream(IEnumerable<IDrawingLine> lines, Size imageSize, Brush background)
    {
        var list = lines?.Where(l => l?.Points != null).ToList() ?? new List<IDrawingLine>();
        var (width, height) = PixelSize(list, imageSize);

        using var surface = SKSurface.Create(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
        var canvas = surface.Canvas;
        canvas.Clear(ToSKColor(BrushColor(background)));

        foreach (var line in list)
            DrawLine(canvas, line);

        using var image = surface.Snapshot();
        using var data = image.Encode(SKEncodedImageFormat.Png, 100);
        var stream = new MemoryStream();
        data.SaveTo(stream);
        stream.Position = 0;
        return Task.FromResult<Stream>(stream);
    }

    private static (int Width, int Height) PixelSize(List<IDrawingLine> lines, Size imageSize)
    {
        double w = imageSize.Width, h = imageSize.Height;
        if (w <= 0 || h <= 0)
        {
            var points = lines.SelectMany(l => l.Points.Select(p => (p, l.LineWidth))).ToList();
            w = points.Count == 0 ? 1 : points.Max(x => x.p.X + x.LineWidth);
            h = points.Count == 0 ? 1 : points.Max(x => x.p.Y + x.LineWidth);
        }
        return (Math.Max(1, (int)Math.Ceiling(w)), Math.Max(1, (int)Math.Ceiling(h)));
    }

    private static void DrawLine(SKCanvas canvas, IDrawingLine line)
    {
        if (line.Points.Count == 0)
            return;

        using var paint = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            StrokeWidth = line.LineWidth,
            StrokeCap = SKStrokeCap.Round,
            StrokeJoin = SKStrokeJoin.Round,
            Color = ToSKColor(line.LineColor ?? Colors.Black),
            IsAntialias = true,
        };

        if (line.Points.Count == 1)
        {
            canvas.DrawPoint(line.Points[0].X, line.Points[0].Y, paint);
            return;
        }

        using var path = new SKPath();
        path.MoveTo(line.Points[0].X, line.Points[0].Y);
        foreach (var p in line.Points.Skip(1))
            path.LineTo(p.X, p.Y);
        canvas.DrawPath(path, paint);
    }

    private static Color BrushColor(Brush brush) => brush switch
    {
        SolidColorBrush solid => solid.Color,
        GradientBrush gradient when gradient.GradientStops?.Count > 0 => gradient.GradientStops[0].Color,
        _ => Colors.Transparent,
    };

    private static SKColor ToSKColor(Color c) => c == null
        ? SKColors.Transparent
        : new SKColor(ToByte(c.Red), ToByte(c.Green), ToByte(c.Blue), ToByte(c.Alpha));

    private static byte ToByte(float v) => (byte)Math.Clamp(Math.Round(v * 255), 0, 255);
}
