// Stand-in for the Android helper ZalreTia.Platforms.Android.Helpers.AndroidImageResizer, written for this build.
using SkiaSharp;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.ImageResizer;

namespace ZalreTia.Platforms.Android.Helpers
{
    /// <summary>
    /// Shrinks a picture with SkiaSharp so its longer side fits the size of the quality, and encodes
    /// it as JPEG at that quality. Original keeps the bytes as they are; smaller pictures keep their size.
    /// </summary>
    public class AndroidImageResizer : IImageResizer
    {
        public byte[] Resize(byte[] imageData, string pictureQuality)
        {
            var quality = Enum.Parse<PictureQuality>(pictureQuality);
            if (quality == PictureQuality.Original)
            {
                return imageData;
            }

            var (maxSide, jpegQuality) = quality switch
            {
                PictureQuality.Low => (800, 50),
                PictureQuality.Medium => (1280, 70),
                _ => (1920, 85),
            };

            using var original = SKBitmap.Decode(imageData);
            var scale = Math.Min(1.0, (double)maxSide / Math.Max(original.Width, original.Height));
            var width = Math.Max(1, (int)Math.Round(original.Width * scale));
            var height = Math.Max(1, (int)Math.Round(original.Height * scale));

            using var resized = original.Resize(new SKImageInfo(width, height), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
            using var image = SKImage.FromBitmap(resized);
            using var data = image.Encode(SKEncodedImageFormat.Jpeg, jpegQuality);
            return data.ToArray();
        }
    }
}
