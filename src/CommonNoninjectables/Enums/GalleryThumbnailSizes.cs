/*
 * Gallery thumbnail sizes whose numeric values are 70, 110 and 150.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum GalleryThumbnailSizes
{
    Small = 70,
    Medium = 110,
    Large = 150
}
