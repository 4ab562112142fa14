/*
 * Immutable record of one drawn stroke: the Android graphics path plus the color and brush width
 * used to paint it.
 */
using Android.Graphics;

namespace ZalreTia.Platforms.Android.Classes
{
    public class DrawingLine
    {
        public DrawingLine(Path path, Color color, float brushSize)
        {
            Path = path;
            Color = color;
            BrushSize = brushSize;
        }

        public Path Path { get; }
        public Color Color { get; }
        public float BrushSize { get; }
    }
}
