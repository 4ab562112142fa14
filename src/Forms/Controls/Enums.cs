/*
 * Animation effects (scale or fade) and font styles for controls.
 */
namespace ZalreTia.Forms.Controls;

public enum AnimationEffects
{
    Scale,
    Fade
}

public enum FontType
{
    Regular,
    Solid,
    ProRegular,
    ProLight,
    ProSolid,
    ProBrands
}
