// Stand-in for CommunityToolkit.Maui.Core's IDrawingLine (package CommunityToolkit.Maui), written for this build.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Core;

/// <summary>One stroke of a DrawingView: its points in view coordinates, its colour and width.</summary>
public interface IDrawingLine
{
    ObservableCollection<PointF> Points { get; set; }

    Color LineColor { get; set; }

    float LineWidth { get; set; }
}
