/*
 * Device orientations; Undefined is zero and so the default value.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum DeviceOrientations
{
    Undefined,
    Landscape,
    Portrait,
}
