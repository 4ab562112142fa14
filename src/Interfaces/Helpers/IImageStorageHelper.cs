/*
 * Declares image path lookup in two forms. One takes an ImageStorageFolder plus an optional
 * scaffold id that defaults to null; the other takes an ImageInfo.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Interfaces.Helpers;

public interface IImageStorageHelper
{
    string GetPath(ImageStorageFolder type,
                    string scaffoldId = null);
    string GetPath(ImageInfo imageInfo);
}
