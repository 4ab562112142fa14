/*
 * Picture quality levels, ordered from Low (0) to Original (3).
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum PictureQuality
{
    Low,
    Medium,
    High,
    Original
}
