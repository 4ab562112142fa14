using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using System.IO;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Platforms.Android.Helpers
{
    public class PhotoHelper : IPhotoHelper
    {
        private readonly ILoggerManager _loggerManager;
        private readonly IPermissionService _permissionService;

        public PhotoHelper()
        {
            _loggerManager = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILoggerManager>();
            _permissionService = CommonServiceLocator.ServiceLocator.Current.GetInstance<IPermissionService>();
        }

        /// <summary>
        /// Needs both camera and storage permission. Returns (null, null) when either is denied,
        /// capture is unsupported, or the user cancels.
        /// </summary>
        public async Task<(Stream, string)> GetFromCameraAsync()
        {
            _loggerManager.Start();

            bool cameraPermissionGranted = await _permissionService.CheckCameraPermissionGrantedAsync();
            bool storagePermissionGranted = await _permissionService.CheckStoragePermissionGrantedAsync();

            if (cameraPermissionGranted && storagePermissionGranted && MediaPicker.Default.IsCaptureSupported)
            {
                FileResult photo = await MediaPicker.Default.CapturePhotoAsync();

                if (photo != null)
                {
                    // save the file into local storage
                    string localFilePath = Path.Combine(FileSystem.CacheDirectory, photo.FileName);

#if ANDROID
                    Stream sourceStream = await photo.OpenReadAsync();
#else
                    // FileResult has no reader off the device; the file it names is read directly.
                    Stream sourceStream = File.OpenRead(photo.FullPath);
#endif

                    using (FileStream localFileStream = File.OpenWrite(localFilePath))
                    {
                        // The returned stream has already been read to its end by this copy, so
                        // its position is at the end.
                        await sourceStream.CopyToAsync(localFileStream);

                        // Returning here skips the End log call.
                        return (sourceStream, photo.FullPath);
                    }
                }
            }

            _loggerManager.End("5513892");

            return (null, null);
        }

        /// <summary>
        /// Returns null when storage permission is denied or the user cancels. The caller owns and
        /// disposes the returned stream.
        /// </summary>
        public async Task<Stream> GetFromGalleryAsync()
        {
            _loggerManager.Start();

            if (!await _permissionService.CheckStoragePermissionGrantedAsync())
            {
                _loggerManager.End("7567671");

                return null;
            }

            var pickOptions = new PickOptions
            {
#if ANDROID
                // Plain net10.0 has no file types: FilePickerFileType throws there.
                FileTypes = FilePickerFileType.Images
#endif
            };

            FileResult result = await Microsoft.Maui.Storage.FilePicker.PickAsync(pickOptions);

            if (result == null)
            {
                _loggerManager.End("7343641");

                return null;
            }

#if ANDROID
            Stream returnStream = await result.OpenReadAsync();
#else
            Stream returnStream = File.OpenRead(result.FullPath);
#endif

            _loggerManager.End("7200510");
            return returnStream;
        }

        private async Task<Stream> GetCameraImageDummy()
        {
            _loggerManager.Start();

            var imageSource = (StreamImageSource)ImageSource.FromResource(
                "ZalreTia.Platforms.AndroidŚ.Resources.Drawable.camera_placeholder.png");
            Stream imageStream = await imageSource.Stream(default);

            _loggerManager.End("1171773");

            return imageStream;
        }
    }
}
