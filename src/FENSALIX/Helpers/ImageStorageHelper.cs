/*
 * Resolves the local folder where an image is kept, either from an explicit folder kind or from an
 * image record whose ids decide the kind. Request-form and movement images each have one fixed
 * folder. Gallery images, and any kind not listed, go into a subfolder of the local images folder
 * named by the scaffold id. All paths come from the injected file helper, so the folder layout is
 * defined there.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.CommonNoninjectables.Classes;


namespace ZalreTia.FENSALIX.Helpers
{
    public class ImageStorageHelper : IImageStorageHelper
    {
        private readonly IFileHelper _fileHelper;
        private readonly ILoggerManager _loggerManager;

        public ImageStorageHelper(IFileHelper fileHelper, ILoggerManager loggerManager)
        {
            _fileHelper = fileHelper;
            _loggerManager = loggerManager;
        }

        /// <summary>
        /// The scaffoldId argument is used only for gallery images and unlisted kinds, where it
        /// names the subfolder, so callers can leave it out for request-form and movement images.
        /// </summary>
        public string GetPath(ImageStorageFolder imageType, string scaffoldId = null)
        {
            switch (imageType)
            {
                case ImageStorageFolder.ScaffoldGalleryImage:
                    return _fileHelper.PathCombine(_fileHelper.LocalImagesFolder, scaffoldId);

                case ImageStorageFolder.RequestFormImage:
                    return _fileHelper.LocalRequestFormImagesFolder;

                case ImageStorageFolder.MovementImage:
                    return _fileHelper.LocalMovementImagesFolder;

                // Any folder kind not listed above is stored the same way as a gallery image.
                default:
                    return _fileHelper.PathCombine(_fileHelper.LocalImagesFolder, scaffoldId);
            }
        }

        /// <summary>
        /// Uses the same mapping as the other overload, but infers the kind from the ids the record
        /// carries and takes the subfolder name from its ScaffoldId.
        /// </summary>
        public string GetPath(ImageInfo imageInfo)
        {
            switch (GetImageType(imageInfo))
            {
                case ImageStorageFolder.ScaffoldGalleryImage:
                    return _fileHelper.PathCombine(_fileHelper.LocalImagesFolder, imageInfo.ScaffoldId);

                case ImageStorageFolder.RequestFormImage:
                    return _fileHelper.LocalRequestFormImagesFolder;

                case ImageStorageFolder.MovementImage:
                    return _fileHelper.LocalMovementImagesFolder;

                default:
                    return _fileHelper.PathCombine(_fileHelper.LocalImagesFolder, imageInfo.ScaffoldId);
            }
        }

        /// <summary>
        /// The request form id is checked first, so a record that has both a request form id and a
        /// movement id goes to the request-form folder. Only a record where both are null counts as
        /// a gallery image.
        /// </summary>
        private ImageStorageFolder GetImageType(ImageInfo imageInfo)
        {
            if (imageInfo.RequestFormId != null)
            {
                return ImageStorageFolder.RequestFormImage;
            }
            else if(imageInfo.MovementId != null)
            {
                return ImageStorageFolder.MovementImage;
            }
            else
            {
                return ImageStorageFolder.ScaffoldGalleryImage;
            }
        }
    }
}
