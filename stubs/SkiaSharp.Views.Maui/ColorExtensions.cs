// Stand-in for SkiaSharp.Views.Maui's colour conversions (package SkiaSharp.Views.Maui.Core), written for this build.
using Microsoft.Maui.Graphics;

namespace SkiaSharp.Views.Maui;

public static class ColorExtensions
{
    public static SKColor ToSKColor(this Color color) => color == null
        ? SKColors.Empty
        : new SKColor(ToByte(color.Red), ToByte(color.Green), ToByte(color.Blue), ToByte(color.Alpha));

    public static Color ToMauiColor(this SKColor color) =>
        new Color(color.Red / 255f, color.Green / 255f, color.Blue / 255f, color.Alpha / 255f);

    private static byte ToByte(float v) => (byte)Math.Clamp(Math.Round(v * 255), 0, 255);
}
