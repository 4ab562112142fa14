/*
 * Declares async image retrieval as streams. The camera call also returns a file name in a tuple;
 * the gallery call does not.
 */
namespace ZalreTia.Interfaces.Helpers;

public interface IPhotoHelper
{
    Task<Stream> GetFromGalleryAsync();
    Task<(Stream imageStream, string fileName)> GetFromCameraAsync();
}
