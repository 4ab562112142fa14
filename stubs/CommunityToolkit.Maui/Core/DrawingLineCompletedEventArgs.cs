// Stand-in for CommunityToolkit.Maui.Core's DrawingLineCompletedEventArgs (package CommunityToolkit.Maui), written for this build.
namespace CommunityToolkit.Maui.Core;

public class DrawingLineCompletedEventArgs : EventArgs
{
    public DrawingLineCompletedEventArgs(IDrawingLine lastDrawingLine) => LastDrawingLine = lastDrawingLine;

    /// <summary>The stroke that was just finished.</summary>
    public IDrawingLine LastDrawingLine { get; }
}
