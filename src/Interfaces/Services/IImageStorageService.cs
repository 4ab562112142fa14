/*
 * Contract for image storage keyed by ImageInfo, directory path, ImageType and id. Images are
 * saved from a SkiaSharp SKImage or from a stream. Deletion works per image, per scaffold
 * directory, per type and id, or for all images. Comments, upload marks and ids can be updated.
 * Metadata, raw bytes, or an SKImage with orientation handled can be read back.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using SkiaSharp;

namespace ZalreTia.Interfaces.Services;

public interface IImageStorageService
{
    Task SaveImage(ImageInfo imageInfo, SKImage image);

    Task SaveImageFromStream(Stream imageStream, string directoryPath, string fileName, ImageInfo streamImageInfo);

    void DeleteImage(ImageInfo imageInfo);
    void DeleteImagesDirectory(string scaffoldId);
    void DeleteAllImages();
    void DeleteImages(ImageType imageType, string id);
    /// <summary>
    /// Takes the list of scaffold ids passed as existingScaffolds.
    /// </summary>
    void RemoveInvalidImages(List<string> existingScaffolds);
    void MarkImageAsUploaded(string imagePath);
    void UpdateImageComment(ImageInfo imageInfo, string directoryPath, string comment);

    /// <summary>
    /// Takes a string-to-string id dictionary, the same shape the piecework signature store uses
    /// for its id updates.
    /// </summary>
    void UpdateWorkPackageIdsInImageInfos(Dictionary<string, string> workPackageIdsDictionary);
    void UpdateIdsInImageInfo(ImageType imageType, string directoryPath, string mobileId, string newId);

    bool IsAnyPictureLinkedToWorkPackage(string workPackageId);

    ImageInfo GetImageInfo(string directoryPath, string fileName);
    List<ImageInfo> GetImageInfos(string directoryPath);
    byte[] GetImageBytes(string path);
    List<string> GetIdsContainingImages();
    List<string> GetAllDirectoriesContainingImages();
    SKImage GetImageWithHandledOrientation(string path);
    PictureAssignedTo GetInfoWherePictureIsAssignedTo(ImageInfo imageInfo);
}
