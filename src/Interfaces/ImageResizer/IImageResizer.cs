/*
 * Declares one synchronous call that takes image bytes and a picture-quality string and returns a
 * byte array.
 */
namespace ZalreTia.Interfaces.ImageResizer;

public interface IImageResizer
{
    byte[] Resize(byte[] imageData, string pictureQuality);
}
