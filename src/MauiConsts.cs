/*
 * Provides a fixed palette of named, shared brushes for MAUI code, each built once from explicit
 * red, green and blue components (plus alpha for two entries) and then handed out by reference.
 * The outer class only groups constants; the nested class holds the brushes as static readonly
 * fields. Nothing here computes or changes state: all field initializers run during static
 * initialization of the nested class, before first use of its fields, and every caller afterwards
 * receives the same brush objects. Callers reach a color as MauiConsts.Colors.Name.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;

namespace ZalreTia
{
    /// <summary>
    /// Acts purely as a namespace-like container for constant values, and is internal, so the
    /// public fields nested inside it are reachable only from within this assembly. Its nested
    /// Colors class hides Microsoft.Maui.Graphics.Colors for unqualified references made inside
    /// MauiConsts. Code elsewhere that imports Microsoft.Maui.Graphics must write MauiConsts.Colors
    /// to get these brushes rather than the library's Color values.
    /// </summary>
    internal class MauiConsts
    {
        /// <summary>
        /// Holds one SolidColorBrush per name, created once and shared by every caller. The
        /// readonly modifier protects only the field reference, not the brush object. Setting a
        /// property such as Color on one of these brushes changes it for every view using that
        /// field. Code that needs a tweaked color should create its own brush instead of editing a
        /// shared one. Duplicate colors under different names are separate instances, so reference
        /// comparison between them is false even though their colors match.
        /// </summary>
        internal class Colors
        {
            #region Properties
            /// <summary>
            /// Color.FromRgb with three int arguments takes each channel in the 0 to 255 range and
            /// produces a fully opaque color. For example, (240, 248, 255) gives a near-white with
            /// a slight blue cast and alpha 1. Every entry that uses FromRgb follows this pattern,
            /// so any new entry added this way is opaque.
            /// </summary>
            public static readonly SolidColorBrush AliceBlue = new SolidColorBrush(Color.FromRgb(240, 248, 255));
            public static readonly SolidColorBrush AntiqueWhite = new SolidColorBrush(Color.FromRgb(250, 235, 215));
            /// <summary>
            /// Has the same components as Cyan further down, (0, 255, 255), but is a distinct brush
            /// object, so changing one does not affect the other.
            /// </summary>
            public static readonly SolidColorBrush Aqua = new SolidColorBrush(Color.FromRgb(0, 255, 255));
            public static readonly SolidColorBrush Aquamarine = new SolidColorBrush(Color.FromRgb(127, 255, 212));
            public static readonly SolidColorBrush Azure = new SolidColorBrush(Color.FromRgb(240, 255, 255));
            public static readonly SolidColorBrush Beige = new SolidColorBrush(Color.FromRgb(245, 245, 220));
            public static readonly SolidColorBrush Bisque = new SolidColorBrush(Color.FromRgb(255, 228, 196));
            /// <summary>
            /// All channels at 0 with FromRgb gives opaque black. Compare SuperLightGray, which
            /// also uses zero channels but is translucent because it supplies its own alpha.
            /// </summary>
            public static readonly SolidColorBrush Black = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            public static readonly SolidColorBrush BlanchedAlmond = new SolidColorBrush(Color.FromRgb(255, 235, 205));
            public static readonly SolidColorBrush Blue = new SolidColorBrush(Color.FromRgb(0, 0, 255));
            public static readonly SolidColorBrush BlueViolet = new SolidColorBrush(Color.FromRgb(138, 43, 226));
            public static readonly SolidColorBrush Brown = new SolidColorBrush(Color.FromRgb(165, 42, 42));
            public static readonly SolidColorBrush BurlyWood = new SolidColorBrush(Color.FromRgb(222, 184, 135));
            public static readonly SolidColorBrush CadetBlue = new SolidColorBrush(Color.FromRgb(95, 158, 160));
            public static readonly SolidColorBrush Chartreuse = new SolidColorBrush(Color.FromRgb(127, 255, 0));
            public static readonly SolidColorBrush Chocolate = new SolidColorBrush(Color.FromRgb(210, 105, 30));
            public static readonly SolidColorBrush Coral = new SolidColorBrush(Color.FromRgb(255, 127, 80));
            public static readonly SolidColorBrush CornflowerBlue = new SolidColorBrush(Color.FromRgb(100, 149, 237));
            public static readonly SolidColorBrush Cornsilk = new SolidColorBrush(Color.FromRgb(255, 248, 220));
            public static readonly SolidColorBrush Crimson = new SolidColorBrush(Color.FromRgb(220, 20, 60));
            /// <summary>
            /// Identical in value to Aqua; either name renders the same color.
            /// </summary>
            public static readonly SolidColorBrush Cyan = new SolidColorBrush(Color.FromRgb(0, 255, 255));
            public static readonly SolidColorBrush DarkBlue = new SolidColorBrush(Color.FromRgb(0, 0, 139));
            public static readonly SolidColorBrush DarkCyan = new SolidColorBrush(Color.FromRgb(0, 139, 139));
            public static readonly SolidColorBrush DarkGoldenrod = new SolidColorBrush(Color.FromRgb(184, 134, 11));
            /// <summary>
            /// The names do not order brightness: DarkGray's channels are 169 each, which is
            /// lighter than Gray at 128. A caller picking a shade by name should check the numbers
            /// rather than assume Dark means darker than the plain name.
            /// </summary>
            public static readonly SolidColorBrush DarkGray = new SolidColorBrush(Color.FromRgb(169, 169, 169));
            public static readonly SolidColorBrush DarkGreen = new SolidColorBrush(Color.FromRgb(0, 100, 0));
            public static readonly SolidColorBrush DarkKhaki = new SolidColorBrush(Color.FromRgb(189, 183, 107));
            public static readonly SolidColorBrush DarkMagenta = new SolidColorBrush(Color.FromRgb(139, 0, 139));
            public static readonly SolidColorBrush DarkOliveGreen = new SolidColorBrush(Color.FromRgb(85, 107, 47));
            public static readonly SolidColorBrush DarkOrange = new SolidColorBrush(Color.FromRgb(255, 140, 0));
            public static readonly SolidColorBrush DarkOrchid = new SolidColorBrush(Color.FromRgb(153, 50, 204));
            public static readonly SolidColorBrush DarkRed = new SolidColorBrush(Color.FromRgb(139, 0, 0));
            public static readonly SolidColorBrush DarkSalmon = new SolidColorBrush(Color.FromRgb(233, 150, 122));
            public static readonly SolidColorBrush DarkSeaGreen = new SolidColorBrush(Color.FromRgb(143, 188, 143));
            public static readonly SolidColorBrush DarkSlateBlue = new SolidColorBrush(Color.FromRgb(72, 61, 139));
            public static readonly SolidColorBrush DarkSlateGray = new SolidColorBrush(Color.FromRgb(47, 79, 79));
            public static readonly SolidColorBrush DarkTurquoise = new SolidColorBrush(Color.FromRgb(0, 206, 209));
            public static readonly SolidColorBrush DarkViolet = new SolidColorBrush(Color.FromRgb(148, 0, 211));
            public static readonly SolidColorBrush DeepPink = new SolidColorBrush(Color.FromRgb(255, 20, 147));
            public static readonly SolidColorBrush DeepSkyBlue = new SolidColorBrush(Color.FromRgb(0, 191, 255));
            public static readonly SolidColorBrush DimGray = new SolidColorBrush(Color.FromRgb(105, 105, 105));
            public static readonly SolidColorBrush DodgerBlue = new SolidColorBrush(Color.FromRgb(30, 144, 255));
            public static readonly SolidColorBrush Firebrick = new SolidColorBrush(Color.FromRgb(178, 34, 34));
            public static readonly SolidColorBrush FloralWhite = new SolidColorBrush(Color.FromRgb(255, 250, 240));
            public static readonly SolidColorBrush ForestGreen = new SolidColorBrush(Color.FromRgb(34, 139, 34));
            /// <summary>
            /// Fuchsia, the next field and Magenta all use (255, 0, 255). These are three separate
            /// brushes with the same color, so any of them can be used where that color is wanted.
            /// </summary>
            public static readonly SolidColorBrush Fuchsia = new SolidColorBrush(Color.FromRgb(255, 0, 255));
            /// <summary>
            /// Same value as the previous field and as Magenta; kept as its own static field, so
            /// both spellings resolve at compile time.
            /// </summary>
            public static readonly SolidColorBrush Fuschia = new SolidColorBrush(Color.FromRgb(255, 0, 255));
            public static readonly SolidColorBrush Gainsboro = new SolidColorBrush(Color.FromRgb(220, 220, 220));
            public static readonly SolidColorBrush GhostWhite = new SolidColorBrush(Color.FromRgb(248, 248, 255));
            public static readonly SolidColorBrush Gold = new SolidColorBrush(Color.FromRgb(255, 215, 0));
            public static readonly SolidColorBrush Goldenrod = new SolidColorBrush(Color.FromRgb(218, 165, 32));
            /// <summary>
            /// Mid-level gray with each channel at 128, darker than DarkGray (169) and lighter than
            /// DimGray (105).
            /// </summary>
            public static readonly SolidColorBrush Gray = new SolidColorBrush(Color.FromRgb(128, 128, 128));
            public static readonly SolidColorBrush Green = new SolidColorBrush(Color.FromRgb(0, 128, 0));
            public static readonly SolidColorBrush GreenYellow = new SolidColorBrush(Color.FromRgb(173, 255, 47));
            public static readonly SolidColorBrush Honeydew = new SolidColorBrush(Color.FromRgb(240, 255, 240));
            public static readonly SolidColorBrush HotPink = new SolidColorBrush(Color.FromRgb(255, 105, 180));
            public static readonly SolidColorBrush IndianRed = new SolidColorBrush(Color.FromRgb(205, 92, 92));
            public static readonly SolidColorBrush Indigo = new SolidColorBrush(Color.FromRgb(75, 0, 130));
            public static readonly SolidColorBrush Ivory = new SolidColorBrush(Color.FromRgb(255, 255, 240));
            public static readonly SolidColorBrush Khaki = new SolidColorBrush(Color.FromRgb(240, 230, 140));
            public static readonly SolidColorBrush Lavender = new SolidColorBrush(Color.FromRgb(230, 230, 250));
            public static readonly SolidColorBrush LavenderBlush = new SolidColorBrush(Color.FromRgb(255, 240, 245));
            public static readonly SolidColorBrush LawnGreen = new SolidColorBrush(Color.FromRgb(124, 252, 0));
            public static readonly SolidColorBrush LemonChiffon = new SolidColorBrush(Color.FromRgb(255, 250, 205));
            public static readonly SolidColorBrush LightBlue = new SolidColorBrush(Color.FromRgb(173, 216, 230));
            public static readonly SolidColorBrush LightCoral = new SolidColorBrush(Color.FromRgb(240, 128, 128));
            public static readonly SolidColorBrush LightCyan = new SolidColorBrush(Color.FromRgb(224, 255, 255));
            public static readonly SolidColorBrush LightGoldenrodYellow = new SolidColorBrush(Color.FromRgb(250, 250, 210));
            /// <summary>
            /// Opaque light gray with all channels at 211. It should not be confused with the
            /// translucent entry that follows.
            /// </summary>
            public static readonly SolidColorBrush LightGray = new SolidColorBrush(Color.FromRgb(211, 211, 211));
            /// <summary>
            /// Unlike its neighbors, this is not an opaque gray. The arguments mix int zeros with
            /// the double .08, so overload resolution picks the FromRgba overload taking doubles,
            /// where every channel is in the 0 to 1 range. The result is black at 8 percent alpha.
            /// Its visible shade depends on what lies beneath it: over white, each channel blends
            /// to 255 × (1 − 0.08) ≈ 235, and over a darker surface it darkens that surface
            /// slightly. If all four arguments were ints, the int overload would read alpha on the
            /// 0 to 255 scale instead.
            /// </summary>
            public static readonly SolidColorBrush SuperLightGray = new SolidColorBrush(Color.FromRgba(0, 0, 0, .08));
            public static readonly SolidColorBrush LightGreen = new SolidColorBrush(Color.FromRgb(144, 238, 144));
            public static readonly SolidColorBrush LightPink = new SolidColorBrush(Color.FromRgb(255, 182, 193));
            public static readonly SolidColorBrush LightSalmon = new SolidColorBrush(Color.FromRgb(255, 160, 122));
            public static readonly SolidColorBrush LightSeaGreen = new SolidColorBrush(Color.FromRgb(32, 178, 170));
            public static readonly SolidColorBrush LightSkyBlue = new SolidColorBrush(Color.FromRgb(135, 206, 250));
            public static readonly SolidColorBrush LightSlateGray = new SolidColorBrush(Color.FromRgb(119, 136, 153));
            public static readonly SolidColorBrush LightSteelBlue = new SolidColorBrush(Color.FromRgb(176, 196, 222));
            public static readonly SolidColorBrush LightYellow = new SolidColorBrush(Color.FromRgb(255, 255, 224));
            public static readonly SolidColorBrush Lime = new SolidColorBrush(Color.FromRgb(0, 255, 0));
            public static readonly SolidColorBrush LimeGreen = new SolidColorBrush(Color.FromRgb(50, 205, 50));
            public static readonly SolidColorBrush Linen = new SolidColorBrush(Color.FromRgb(250, 240, 230));
            /// <summary>
            /// Third brush carrying (255, 0, 255), matching Fuchsia and the field after it.
            /// </summary>
            public static readonly SolidColorBrush Magenta = new SolidColorBrush(Color.FromRgb(255, 0, 255));
            public static readonly SolidColorBrush Maroon = new SolidColorBrush(Color.FromRgb(128, 0, 0));
            public static readonly SolidColorBrush MediumAquamarine = new SolidColorBrush(Color.FromRgb(102, 205, 170));
            public static readonly SolidColorBrush MediumBlue = new SolidColorBrush(Color.FromRgb(0, 0, 205));
            public static readonly SolidColorBrush MediumOrchid = new SolidColorBrush(Color.FromRgb(186, 85, 211));
            public static readonly SolidColorBrush MediumPurple = new SolidColorBrush(Color.FromRgb(147, 112, 219));
            public static readonly SolidColorBrush MediumSeaGreen = new SolidColorBrush(Color.FromRgb(60, 179, 113));
            public static readonly SolidColorBrush MediumSlateBlue = new SolidColorBrush(Color.FromRgb(123, 104, 238));
            public static readonly SolidColorBrush MediumSpringGreen = new SolidColorBrush(Color.FromRgb(0, 250, 154));
            public static readonly SolidColorBrush MediumTurquoise = new SolidColorBrush(Color.FromRgb(72, 209, 204));
            public static readonly SolidColorBrush MediumVioletRed = new SolidColorBrush(Color.FromRgb(199, 21, 133));
            public static readonly SolidColorBrush MidnightBlue = new SolidColorBrush(Color.FromRgb(25, 25, 112));
            public static readonly SolidColorBrush MintCream = new SolidColorBrush(Color.FromRgb(245, 255, 250));
            public static readonly SolidColorBrush MistyRose = new SolidColorBrush(Color.FromRgb(255, 228, 225));
            public static readonly SolidColorBrush Moccasin = new SolidColorBrush(Color.FromRgb(255, 228, 181));
            public static readonly SolidColorBrush NavajoWhite = new SolidColorBrush(Color.FromRgb(255, 222, 173));
            public static readonly SolidColorBrush Navy = new SolidColorBrush(Color.FromRgb(0, 0, 128));
            public static readonly SolidColorBrush OldLace = new SolidColorBrush(Color.FromRgb(253, 245, 230));
            public static readonly SolidColorBrush Olive = new SolidColorBrush(Color.FromRgb(128, 128, 0));
            public static readonly SolidColorBrush OliveDrab = new SolidColorBrush(Color.FromRgb(107, 142, 35));
            public static readonly SolidColorBrush Orange = new SolidColorBrush(Color.FromRgb(255, 165, 0));
            public static readonly SolidColorBrush OrangeRed = new SolidColorBrush(Color.FromRgb(255, 69, 0));
            public static readonly SolidColorBrush Orchid = new SolidColorBrush(Color.FromRgb(218, 112, 214));
            public static readonly SolidColorBrush PaleGoldenrod = new SolidColorBrush(Color.FromRgb(238, 232, 170));
            public static readonly SolidColorBrush PaleGreen = new SolidColorBrush(Color.FromRgb(152, 251, 152));
            public static readonly SolidColorBrush PaleTurquoise = new SolidColorBrush(Color.FromRgb(175, 238, 238));
            public static readonly SolidColorBrush PaleVioletRed = new SolidColorBrush(Color.FromRgb(219, 112, 147));
            public static readonly SolidColorBrush PapayaWhip = new SolidColorBrush(Color.FromRgb(255, 239, 213));
            public static readonly SolidColorBrush PeachPuff = new SolidColorBrush(Color.FromRgb(255, 218, 185));
            public static readonly SolidColorBrush Peru = new SolidColorBrush(Color.FromRgb(205, 133, 63));
            public static readonly SolidColorBrush Pink = new SolidColorBrush(Color.FromRgb(255, 192, 203));
            public static readonly SolidColorBrush Plum = new SolidColorBrush(Color.FromRgb(221, 160, 221));
            public static readonly SolidColorBrush PowderBlue = new SolidColorBrush(Color.FromRgb(176, 224, 230));
            public static readonly SolidColorBrush Purple = new SolidColorBrush(Color.FromRgb(128, 0, 128));
            /// <summary>
            /// Pure red at full intensity on the red channel with the other two at 0; the channel
            /// order of FromRgb is red, green, blue.
            /// </summary>
            public static readonly SolidColorBrush Red = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            public static readonly SolidColorBrush RosyBrown = new SolidColorBrush(Color.FromRgb(188, 143, 143));
            public static readonly SolidColorBrush RoyalBlue = new SolidColorBrush(Color.FromRgb(65, 105, 225));
            public static readonly SolidColorBrush SaddleBrown = new SolidColorBrush(Color.FromRgb(139, 69, 19));
            public static readonly SolidColorBrush Salmon = new SolidColorBrush(Color.FromRgb(250, 128, 114));
            public static readonly SolidColorBrush SandyBrown = new SolidColorBrush(Color.FromRgb(244, 164, 96));
            public static readonly SolidColorBrush SeaGreen = new SolidColorBrush(Color.FromRgb(46, 139, 87));
            public static readonly SolidColorBrush SeaShell = new SolidColorBrush(Color.FromRgb(255, 245, 238));
            public static readonly SolidColorBrush Sienna = new SolidColorBrush(Color.FromRgb(160, 82, 45));
            /// <summary>
            /// Silver, with channels at 192, is lighter than both Gray (128) and DarkGray (169).
            /// </summary>
            public static readonly SolidColorBrush Silver = new SolidColorBrush(Color.FromRgb(192, 192, 192));
            public static readonly SolidColorBrush SkyBlue = new SolidColorBrush(Color.FromRgb(135, 206, 235));
            public static readonly SolidColorBrush SlateBlue = new SolidColorBrush(Color.FromRgb(106, 90, 205));
            public static readonly SolidColorBrush SlateGray = new SolidColorBrush(Color.FromRgb(112, 128, 144));
            public static readonly SolidColorBrush Snow = new SolidColorBrush(Color.FromRgb(255, 250, 250));
            public static readonly SolidColorBrush SpringGreen = new SolidColorBrush(Color.FromRgb(0, 255, 127));
            public static readonly SolidColorBrush SteelBlue = new SolidColorBrush(Color.FromRgb(70, 130, 180));
            public static readonly SolidColorBrush Tan = new SolidColorBrush(Color.FromRgb(210, 180, 140));
            public static readonly SolidColorBrush Teal = new SolidColorBrush(Color.FromRgb(0, 128, 128));
            public static readonly SolidColorBrush Thistle = new SolidColorBrush(Color.FromRgb(216, 191, 216));
            public static readonly SolidColorBrush Tomato = new SolidColorBrush(Color.FromRgb(255, 99, 71));
            /// <summary>
            /// All four arguments are ints, so this uses the 0 to 255 FromRgba overload, and alpha
            /// 0 makes the brush fully transparent. Its color channels are still white (255, 255,
            /// 255). That matters only where the raw channels are read or interpolated, for example
            /// when a color change is animated between this brush and another. Ordinary compositing
            /// shows nothing regardless of the channel values.
            /// </summary>
            public static readonly SolidColorBrush Transparent = new SolidColorBrush(Color.FromRgba(255, 255, 255, 0));
            public static readonly SolidColorBrush Turquoise = new SolidColorBrush(Color.FromRgb(64, 224, 208));
            public static readonly SolidColorBrush Violet = new SolidColorBrush(Color.FromRgb(238, 130, 238));
            public static readonly SolidColorBrush Wheat = new SolidColorBrush(Color.FromRgb(245, 222, 179));
            /// <summary>
            /// Opaque pure white, the maximum on every channel. Transparent above keeps these same
            /// channels but sets alpha to 0.
            /// </summary>
            public static readonly SolidColorBrush White = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            /// <summary>
            /// Slightly off-white at 245 per channel. It differs from White by 10 on each channel,
            /// a difference useful for faint backgrounds that must still stand apart from white.
            /// </summary>
            public static readonly SolidColorBrush WhiteSmoke = new SolidColorBrush(Color.FromRgb(245, 245, 245));
            public static readonly SolidColorBrush Yellow = new SolidColorBrush(Color.FromRgb(255, 255, 0));
            /// <summary>
            /// Last entry of the palette. The initializers do not reference each other, so the
            /// order of fields does not affect any value. New entries can be placed anywhere in the
            /// region without changing existing colors.
            /// </summary>
            public static readonly SolidColorBrush YellowGreen = new SolidColorBrush(Color.FromRgb(154, 205, 50));
            #endregion
        }
    }
}
