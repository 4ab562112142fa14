// Stand-in for CommunityToolkit.Maui's DrawingLine (package CommunityToolkit.Maui), written for this build.
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Views;

public class DrawingLine : IDrawingLine
{
    public ObservableCollection<PointF> Points { get; set; } = new();

    public Color LineColor { get; set; } = Colors.Black;

    public float LineWidth { get; set; } = 5;
}
