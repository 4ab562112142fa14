/*
 * Image storage folders; ScaffoldGalleryImage is zero and so the default.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum ImageStorageFolder
{
    ScaffoldGalleryImage,
    RequestFormImage,
    MovementImage,
}
