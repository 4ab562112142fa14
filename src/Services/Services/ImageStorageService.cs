/*
 * Stores images on the local file system, keeps a JSON list of ImageInfo records per image
 * directory, and answers queries over those records. Saving a stream writes the file, re-encodes
 * it as an upright PNG, writes a thumbnail next to it, and then adds or merges the directory's
 * record. Every change to a record goes through the same read, modify and rewrite cycle:
 * GetImageInfos loads the directory's list, the caller edits it in memory, and UpdateImageInfos
 * writes the whole list back. Scaffold gallery images sit in one subfolder per scaffold id under
 * LocalImagesFolder, while request form and movement images share one folder each, so lookups
 * either scan every scaffold folder or read one shared list.
 */
using Newtonsoft.Json;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace ZalreTia.Services.Services
{
    public class ImageStorageService : IImageStorageService
    {
        private readonly IFileHelper _fileHelper;
        private readonly ILoggerManager _loggerManager;
        /// <summary>
        /// Turns a folder kind (plus a scaffold id) or an ImageInfo into the directory whose JSON
        /// list holds the matching records.
        /// </summary>
        private readonly IImageStorageHelper _imageStorageHelper;

        #region Constructor

        public ImageStorageService(IFileHelper fileHelper,
            ILoggerManager loggerManager,
            IImageStorageHelper imageStorageHelper)
        {
            _fileHelper = fileHelper;
            _loggerManager = loggerManager;
            _imageStorageHelper = imageStorageHelper;
        }

        #endregion

        /// <summary>
        /// Work runs in Task.Run, so the caller awaits it without blocking. The saved image ends up
        /// at directoryPath/fileName.IMAGE_EXTENTION and its thumbnail at
        /// directoryPath/thumbnail.fileName.IMAGE_EXTENTION; e.g. fileName "abc" gives "abc.ext"
        /// and "thumbnail.abc.ext". The rotation step must come before the thumbnail, because the
        /// thumbnail is read back from the rotated file on disk. streamImageInfo only supplies the
        /// scaffold id and link ids for the record and must not be null.
        /// </summary>
        public async Task SaveImageFromStream(Stream imageStream, string directoryPath, string fileName, ImageInfo streamImageInfo)
        {
            _loggerManager.Start();

            await Task.Run(() =>
            {
                CreateDirectoryBeforeAccess(directoryPath);
                var path = WriteToFile(imageStream, directoryPath, fileName);
                HandleRotation(path);
                // Disposing the thumbnail stream after CreateImageInfo is fine, as the record only
                // stores the thumbnail path.
                using (var thumbnailStream = PrepareThumbnailStream(path))
                {
                    var thumbnailPath = WriteToFile(thumbnailStream, directoryPath, "thumbnail." + fileName);
                    CreateImageInfo(directoryPath, path, thumbnailPath, streamImageInfo);
                }
            });

            _loggerManager.End("6048194");
        }

        /// <summary>
        /// Returns the names of the folders directly under LocalImagesFolder, which are the
        /// scaffold ids; it returns an empty list when the root folder does not exist.
        /// </summary>
        public List<string> GetIdsContainingImages()
        {
            _loggerManager.Start();

            List<string> idList = new List<string>();

            var localImagesPath = _fileHelper.LocalImagesFolder;
            if (_fileHelper.DirectoryExists(localImagesPath))
            {
                var directories = _fileHelper.GetDirectories(localImagesPath).ToList();
                if (directories.Any())
                {
                    directories.ForEach(x => idList.Add(_fileHelper.GetDirectoryInfo(x).Name));
                }
            }

            _loggerManager.End("7295926");

            return idList; 
        }

        /// <summary>
        /// Combines the full paths of every scaffold id folder with the other configured image
        /// folders.
        /// </summary>
        public List<string> GetAllDirectoriesContainingImages()
        {
            _loggerManager.Start();

            List<string> directoryList = new List<string>();

            // Add scaffold id directories
            GetIdsContainingImages().ForEach(x => directoryList.Add(_fileHelper.PathCombine(_fileHelper.LocalImagesFolder, x)));

            // Add other image directories
            foreach (var directory in _fileHelper.LocalImagesDirectoryList.SkipWhile(e => e.Equals(_fileHelper.LocalImagesFolder)))
            {
                directoryList.Add(directory);
            }
            _loggerManager.End("4033276");

            return directoryList;
        }

        /// <summary>
        /// Returns the raw file content unchanged, with no decoding or orientation handling.
        /// </summary>
        public byte[] GetImageBytes(string path)
        {
            _loggerManager.Start();

            var resultImage = _fileHelper.ReadAllBytes(path);

            _loggerManager.End("3032652");

            return resultImage;
        }

        /// <summary>
        /// Removes the folder together with its content; a path that does not exist is ignored.
        /// </summary>
        public void DeleteImagesDirectory(string directoryPath)
        {
            _loggerManager.Start();

            if (_fileHelper.DirectoryExists(directoryPath))
            {
                _fileHelper.DeleteDirectory(directoryPath, true);
            }

            _loggerManager.End("5275694");
        }

        /// <summary>
        /// Empties each configured image root: its subfolders are removed recursively, then the
        /// files left directly in the root, so the root folders themselves remain.
        /// </summary>
        public void DeleteAllImages()
        {
            _loggerManager.Start();

            foreach (var path in _fileHelper.LocalImagesDirectoryList)
            {
                if (_fileHelper.DirectoryExists(path))
                {
                    var directories = _fileHelper.GetDirectories(path);
                    foreach (var id in directories)
                    {
                        DeleteImagesDirectory(id);
                    }
                    _fileHelper.DeleteAllFilesInDirectory(path);
                }
            }

            _loggerManager.End("7837454");
        }

        /// <summary>
        /// Removes both files first, then drops the matching record from the JSON list of the
        /// directory the helper derives from imageInfo. The record is matched by FilePath only, and
        /// imageInfo is replaced by the stored entry, so DirectoryPath for the folder delete comes
        /// from the stored data, not from the caller's object. Removing the last record deletes the
        /// whole directory instead of writing an empty list.
        /// </summary>
        public void DeleteImage(ImageInfo imageInfo)
        {
            _loggerManager.Start();

            _fileHelper.DeleteFile(imageInfo.FilePath); // original
            _fileHelper.DeleteFile(imageInfo.ThumbnailFilePath); // thumbnail
            var allImageInfos = GetImageInfos(_imageStorageHelper.GetPath(imageInfo));
            if (allImageInfos != null)
            {
                imageInfo = allImageInfos.FirstOrDefault(x => x.FilePath == imageInfo.FilePath);
                if (imageInfo != null)
                {
                    allImageInfos.Remove(imageInfo);
                    if (allImageInfos.Count == 0)
                    {
                        // If there are no more image infos, delete whole directory and not json.
                        _fileHelper.DeleteDirectory(imageInfo.DirectoryPath, true);
                    }
                    else
                    {
                        UpdateImageInfos(allImageInfos, _imageStorageHelper.GetPath(imageInfo));
                    }
                }
            }

            _loggerManager.End("1062879");
        }

        /// <summary>
        /// Any folder under LocalImagesFolder whose name is not in existingScaffolds is deleted
        /// with all its images and logged as a warning; an empty list removes every scaffold
        /// folder.
        /// </summary>
        public void RemoveInvalidImages(List<string> existingScaffolds)
        {
            _loggerManager.Start();

            var path = _fileHelper.LocalImagesFolder;

            if (_fileHelper.DirectoryExists(path))
            {
                // ToList materializes the folder names before any delete runs, so no folder is
                // removed while the directory enumeration is still being read.
                _fileHelper.EnumerateDirectories(path)
                    .Select(x => _fileHelper.GetDirectoryInfo(x).Name)
                    .Where(f => !existingScaffolds.Contains(f))
                    .Select(x => x)
                    .ToList()
                    .ForEach(folder =>
                    {
                        _fileHelper.DeleteDirectory(_fileHelper.PathCombine(path, folder), true); // Remove folder
                        _loggerManager.Warning("Invalid image directory");
                    });
            }

            _loggerManager.End("8911116");
        }

        /// <summary>
        /// The directory is derived from the image path, and GetDirectoryRelativePath throws
        /// ArgumentException when it cannot be found. The flag is written only when a record with
        /// exactly this FilePath exists; otherwise nothing is rewritten.
        /// </summary>
        public void MarkImageAsUploaded(string imagePath)
        {
            _loggerManager.Start();

            var directoryPath = GetDirectoryRelativePath(imagePath);
            var imageInfos = GetImageInfos(directoryPath);

            var imageInfo = imageInfos?.FirstOrDefault(x => x.FilePath == imagePath);
            if (imageInfo != null)
            {
                imageInfo.IsUploaded = true;
                UpdateImageInfos(imageInfos, directoryPath);
            }

            _loggerManager.End("6008764");
        }

        /// <summary>
        /// Matching is by containment: a record is returned when fileName contains its stored
        /// FileName, so a longer name such as a thumbnail name also finds the original's record.
        /// The first match in list order wins, and null is returned when nothing matches.
        /// </summary>
        public ImageInfo GetImageInfo(string directoryPath, string fileName)
        {
            _loggerManager.Start();

            var imageInfos = GetImageInfos(directoryPath);
            var imageInfo = imageInfos?.FirstOrDefault(x => fileName.Contains(x.FileName));

            _loggerManager.End("9499950");

            return imageInfo;
        }

        /// <summary>
        /// Returns a fresh empty list when the directory or its JSON file is missing, so callers
        /// can add to it and write it back. The result is deserialized each call, so edits to a
        /// returned list reach disk only through UpdateImageInfos.
        /// </summary>
        public List<ImageInfo> GetImageInfos(string directoryPath)
        {
            _loggerManager.Start();

            var imageInfosFilePath = GetImageInfosFilePath(directoryPath);
            if (!string.IsNullOrEmpty(imageInfosFilePath) && _fileHelper.FileExists(imageInfosFilePath))
            {
                var imageInfosString = _fileHelper.ReadAllText(imageInfosFilePath);

                _loggerManager.End("4788868");

                return JsonConvert.DeserializeObject<List<ImageInfo>>(imageInfosString);
            }

            _loggerManager.End("6974399");

            return new List<ImageInfo>();
        }

        /// <summary>
        /// Records are matched by FilePath; when none matches, the JSON file is left as it is.
        /// </summary>
        public void UpdateImageComment(ImageInfo imageInfo, string directoryPath, string comment)
        {
            _loggerManager.Start();

            var allImageInfos = GetImageInfos(directoryPath);
            var onlyOneImageInfo = allImageInfos?.FirstOrDefault(x => x.FilePath.Equals(imageInfo.FilePath));
            if (onlyOneImageInfo != null)
            {
                onlyOneImageInfo.Comment = comment;
                UpdateImageInfos(allImageInfos, directoryPath);
            }

            _loggerManager.End("3553109");
        }

        /// <summary>
        /// Maps old work package ids to new ones in every scaffold folder. An id missing from the
        /// dictionary keeps its value, and an empty new value is ignored; e.g. {"m1": ""} leaves
        /// "m1" in place. Each scaffold folder's list is written back even when nothing changed.
        /// </summary>
        public void UpdateWorkPackageIdsInImageInfos(Dictionary<string, string> workPackageIdsDictionary)
        {
            _loggerManager.Start();

            var directories = GetIdsContainingImages();
            foreach (var scaffoldId in directories)
            {
                var imageInfos = GetImageInfos(_imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage, scaffoldId));

                foreach (var imageInfo in imageInfos)
                {
                    if(!string.IsNullOrEmpty(imageInfo.WorkPackageId) && workPackageIdsDictionary.ContainsKey(imageInfo.WorkPackageId))
                    {
                        var newWorkPackageId = workPackageIdsDictionary[imageInfo.WorkPackageId];
                        if(!string.IsNullOrEmpty(newWorkPackageId))
                        {
                            imageInfo.WorkPackageId = newWorkPackageId;
                        }
                    }
                }

                UpdateImageInfos(imageInfos, _imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage, scaffoldId));
            }

            _loggerManager.End("7232346");
        }

        public void UpdateIdsInImageInfo(ImageType imageType, string directoryPath, string mobileId, string newId)
        {
            _loggerManager.Start();

            // Without a new id there is nothing to assign, so the file is not touched.
            if (string.IsNullOrEmpty(newId))
            {
                _loggerManager.End("0822690");
                return;
            }

            var allImageInfos = GetImageInfos(directoryPath);
            if (allImageInfos == null || allImageInfos.Count == 0)
            {
                _loggerManager.End("2704743");
                return;
            }

            // Only request form, inspection and movement images are matched on the id field for
            // their type; any other type selects nothing, yet the unchanged list is still written
            // back below.
            List<ImageInfo> onlyOnePicImageInfos = new List<ImageInfo>();
            switch (imageType)
            {
                case ImageType.RequestFormImage:
                    onlyOnePicImageInfos = allImageInfos.Where(x => x.RequestFormId == mobileId)
                        .ToList();
                    break;
                case ImageType.InspectionImage:
                    onlyOnePicImageInfos = allImageInfos.Where(x => x.InspectionId == mobileId)
                        .ToList();
                    break;
                case ImageType.MovementImage:
                    onlyOnePicImageInfos = allImageInfos.Where(x => x.MovementId == mobileId)
                        .ToList();
                    break;
                default:
                    break;
            }

            // The same switch picks the field to overwrite, so each selected record has only the
            // field it was matched on replaced by newId.
            foreach (var onlyOnePicImageInfo in onlyOnePicImageInfos)
            {
                switch (imageType)
                {
                    case ImageType.RequestFormImage:
                        onlyOnePicImageInfo.RequestFormId = newId;
                        break;
                    case ImageType.InspectionImage:
                        onlyOnePicImageInfo.InspectionId = newId;
                        break;
                    case ImageType.MovementImage:
                        onlyOnePicImageInfo.MovementId = newId;
                        break;
                    default:
                        break;
                }
            }

            UpdateImageInfos(allImageInfos, directoryPath);

            _loggerManager.End("3884788");
        }

        /// <summary>
        /// Request form and movement images are looked up in their single shared folder, while work
        /// package and inspection images are searched in every scaffold folder. Each hit goes
        /// through DeleteImage, which reloads and rewrites the JSON list from disk on its own, so
        /// the list read here is only used to find matches. Types other than these four match
        /// nothing.
        /// </summary>
        public void DeleteImages(ImageType imageType, string objectId)
        {
            _loggerManager.Start();

            if (string.IsNullOrEmpty(objectId))
            {
                _loggerManager.End("8515466");
                return;
            }

            
            if (imageType == ImageType.RequestFormImage)
            {
                var requestImageInfos = GetImageInfos(_imageStorageHelper.GetPath(ImageStorageFolder.RequestFormImage));
                if (requestImageInfos != null)
                {
                    for (var index = requestImageInfos.Count - 1; index >= 0; index--)
                    {
                        var imageInfo = requestImageInfos[index];
                        if(imageInfo.RequestFormId == objectId)
                        {
                            DeleteImage(imageInfo);
                        }
                    }
                }
            }
            else if (imageType == ImageType.MovementImage)
            {
                var requestImageInfos = GetImageInfos(_imageStorageHelper.GetPath(ImageStorageFolder.MovementImage));
                if (requestImageInfos != null)
                {
                    for (var index = requestImageInfos.Count - 1; index >= 0; index--)
                    {
                        var imageInfo = requestImageInfos[index];
                        if(imageInfo.MovementId == objectId)
                        {
                            DeleteImage(imageInfo);
                        }
                    }
                }
            }
            else
            {
                var directories = GetIdsContainingImages();
                foreach (var scaffoldId in directories)
                {
                    var imageInfos = GetImageInfos(_imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage, scaffoldId));
                    if (imageInfos != null)
                    {
                        for (var index = imageInfos.Count - 1; index >= 0; index--)
                        {
                            var imageInfo = imageInfos[index];

                            // Each type is compared against its own id field, so an inspection id
                            // equal to a work package id on another record does not cause a
                            // delete.
                            if ((imageType == ImageType.WorkPackageImage && imageInfo.WorkPackageId == objectId) ||
                                (imageType == ImageType.InspectionImage && imageInfo.InspectionId == objectId))
                            {
                                DeleteImage(imageInfo);
                            }
                        }
                    }
                }
            }

            _loggerManager.End("8922330");
        }

        /// <summary>
        /// Stops at the first scaffold folder whose list holds a record with this work package id;
        /// an empty id returns false without reading anything.
        /// </summary>
        public bool IsAnyPictureLinkedToWorkPackage(string workPackageId)
        {
            _loggerManager.Start();

            if (string.IsNullOrEmpty(workPackageId))
            {
                _loggerManager.End("5298247");
                return false;
            }

            var directories = GetIdsContainingImages();
            foreach (var scaffoldId in directories)
            {
                var imageInfos = GetImageInfos(_imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage, scaffoldId));
                if (imageInfos != null)
                {
                    if (imageInfos.Any(x => x.WorkPackageId == workPackageId))
                    {
                        _loggerManager.End("1806213");
                        return true;
                    }
                }
            }

            _loggerManager.End("8487489");

            return false;
        }

        /// <summary>
        /// Overwrites both the image and its thumbnail at the paths already stored in imageInfo,
        /// without touching the JSON list. The image is encoded as PNG at quality 100 and disposed
        /// by the using block, so the caller must not use it afterwards. A null imageInfo makes the
        /// call do nothing.
        /// </summary>
        public async Task SaveImage(ImageInfo imageInfo, SKImage image)
        {
            _loggerManager.Start();

            if (imageInfo != null)
            {
                await Task.Run(() =>
                {
                    CreateDirectoryBeforeAccess(imageInfo.DirectoryPath);
                    using (image)
                    {
                        using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                        {
                            using (var stream = data.AsStream())
                            {
                                _fileHelper.DeleteFile(imageInfo.FilePath); // Remove image previous version
                                WriteToFile(stream, imageInfo.FilePath);
                            }
                        }
                    }

                    // The thumbnail is built from the file just written, so it reflects the new
                    // content.
                    using (var thumbnailStream = PrepareThumbnailStream(imageInfo.FilePath)) // Thumbnail
                    {
                        _fileHelper.DeleteFile(imageInfo.ThumbnailFilePath); // Remove image previous version
                        WriteToFile(thumbnailStream, imageInfo.ThumbnailFilePath);
                    }
                });
            }

            _loggerManager.End("263543");
        }

        /// <summary>
        /// Decodes the file and rotates it according to the orientation stored in its encoded data.
        /// The caller owns the returned image and must dispose it. Origins not handled below are
        /// returned as decoded.
        /// </summary>
        public SKImage GetImageWithHandledOrientation(string path)
        {
            _loggerManager.Start();

            var image = SKImage.FromEncodedData(_fileHelper.ResolvePath(path));
            var originOrientation = GetOriginOrientation(path);

            switch (originOrientation)
            {
                // Rotating by 180 degrees around the center keeps the same width and height, so
                // the canvas size is unchanged.
                case SKEncodedOrigin.BottomRight:
                    using (var surface = SKSurface.Create(new SKImageInfo(image.Width, image.Height)))
                    {
                        var surfaceCanvas = surface.Canvas;
                        surfaceCanvas.RotateDegrees(180, image.Width / 2, image.Height / 2);
                        surfaceCanvas.DrawImage(image, 0, 0);
                        image = surface.Snapshot();
                    }
                    break;
                case SKEncodedOrigin.RightTop:
                    // The 90 degree turn is applied only to landscape pixels; an image already
                    // taller than wide is returned unrotated. The canvas swaps width and height,
                    // and after Translate(H, 0) and RotateDegrees(90) a source point (x, y) lands
                    // at (H - y, x). E.g. a 4000x3000 image becomes a 3000x4000 image.
                    if (image.Width > image.Height)
                    {
                        using (var surface = SKSurface.Create(new SKImageInfo(image.Height, image.Width)))
                        {
                            var surfaceCanvas = surface.Canvas;
                            surfaceCanvas.Translate(image.Height, 0);
                            surfaceCanvas.RotateDegrees(90);
                            surfaceCanvas.DrawImage(image, 0, 0);
                            image = surface.Snapshot();
                        }
                    }
                    break;
                case SKEncodedOrigin.LeftBottom:
                    // Same idea for a 270 degree turn, applied only when the image is wider than
                    // tall: after Translate(0, W) and RotateDegrees(270) a source point (x, y)
                    // lands at (y, W - x), which fits the H by W canvas.
                    if (image.Width > image.Height)
                    {
                        using (var surface = SKSurface.Create(new SKImageInfo(image.Height, image.Width)))
                        {
                            var surfaceCanvas = surface.Canvas;
                            surfaceCanvas.Translate(0, image.Width);
                            surfaceCanvas.RotateDegrees(270);
                            surfaceCanvas.DrawImage(image, 0, 0);
                            image = surface.Snapshot();
                        }
                    }
                    break;
                default:
                    break;
            }

            _loggerManager.End("4048852");

            return image;
        }

        /// <summary>
        /// Checks the link ids in a fixed order, work package, inspection, request form, movement,
        /// and returns the first one that is set. A record with none of them is reported as
        /// belonging only to its scaffold.
        /// </summary>
        public PictureAssignedTo GetInfoWherePictureIsAssignedTo(ImageInfo imageInfo)
        {
            _loggerManager.Start();

            if (!string.IsNullOrEmpty(imageInfo.WorkPackageId))
            {
                _loggerManager.End("8018386");
                return PictureAssignedTo.WorkPackage;
            }
            else if (!string.IsNullOrEmpty(imageInfo.InspectionId))
            {
                _loggerManager.End("0193016");
                return PictureAssignedTo.InspectionTask;
            }
            else if (!string.IsNullOrEmpty(imageInfo.RequestFormId))
            {
                _loggerManager.End("7167340");
                return PictureAssignedTo.RequestForm;
            }
            else if (!string.IsNullOrEmpty(imageInfo.MovementId))
            {
                _loggerManager.End("8036350");
                return PictureAssignedTo.Movement;
            }

            _loggerManager.End("4239647");

            return PictureAssignedTo.OnlyScaffold;
        }

        #region Private methods

        /// <summary>
        /// Throws ArgumentException instead of returning an empty value, so callers never look up a
        /// JSON file for an empty directory.
        /// </summary>
        private string GetDirectoryRelativePath(string path)
        {
            _loggerManager.Start();

            var directoryRelativePath = _fileHelper.GetDirectoryRelativePath(path);

            _loggerManager.End("4571658");

            if (string.IsNullOrEmpty(directoryRelativePath))
            {
                throw new ArgumentException($"Path {path} doesn't contain DirectoryInfo");
            }

            return directoryRelativePath;
        }

        /// <summary>
        /// Scales the image so that its shorter side becomes 200 pixels and keeps the aspect ratio.
        /// E.g. 4000x3000 gives ratios 0.05 and 0.0667; the larger one, 0.0667, yields 267x200.
        /// Images smaller than that are enlarged: 100x50 gets ratio 4 and becomes 400x200. The
        /// result is a PNG at quality 80, returned as a stream the caller has to dispose.
        /// </summary>
        private Stream PrepareThumbnailStream(string originalPath)
        {
            using (var originalImage = SKImage.FromEncodedData(_fileHelper.ResolvePath(originalPath)))
            {
                var ratio = Math.Max(200d / originalImage.Width, 200d / originalImage.Height);
                var thumbnailWidth = Convert.ToInt32(originalImage.Width * ratio);
                var thumbnailHeight = Convert.ToInt32(originalImage.Height * ratio);

                using (var surface = SKSurface.Create(new SKImageInfo(thumbnailWidth, thumbnailHeight)))
                {
                    var surfaceCanvas = surface.Canvas;
                    surfaceCanvas.Clear(SKColors.Transparent);

                    surfaceCanvas.DrawImage(originalImage, new SKRect(0, 0, thumbnailWidth, thumbnailHeight));

                    return surface
                       .Snapshot()
                       .Encode(SKEncodedImageFormat.Png, 80)
                       .AsStream();
                }
            }
        }

        /// <summary>
        /// Replaces the file at path with an upright PNG. The image is fully decoded before the old
        /// file is deleted, so the same path can be rewritten. The result is PNG whatever format
        /// the file had before.
        /// </summary>
        private void HandleRotation(string path)
        {
            using (var image = GetImageWithHandledOrientation(path))
            {
                _fileHelper.DeleteFile(path); // Remove image previous version
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    using (var stream = data.AsStream())
                    {
                        WriteToFile(stream, path);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the file path by appending a dot and IMAGE_EXTENTION to fileName, then delegates
        /// to the overload below and returns that path.
        /// </summary>
        private string WriteToFile(Stream stream, string directoryPath, string fileName)
        {
            var filePath = _fileHelper.PathCombine(directoryPath, fileName + "." + ImageInfo.IMAGE_EXTENTION);

            return WriteToFile(stream, filePath);
        }

        /// <summary>
        /// Seekable streams are rewound so the whole content is copied even if they were read
        /// before; a non-seekable stream is copied from its current position. Returns the same path
        /// it was given.
        /// </summary>
        private string WriteToFile(Stream stream, string filePath)
        {
            if (stream.CanSeek)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }

            using (var streamToSave = _fileHelper.OpenWrite(filePath))
            {
                stream.CopyTo(streamToSave);
            }

            return filePath;
        }

        /// <summary>
        /// Only the encoded metadata is read here, through an SKCodec over the file stream, to
        /// learn the stored orientation without decoding pixels.
        /// </summary>
        private SKEncodedOrigin GetOriginOrientation(string path)
        {
            using (var fileStreamForOrientation = new StreamReader(_fileHelper.ResolvePath(path)))
            {
                using (var skData = new SKManagedStream(fileStreamForOrientation.BaseStream))
                {
                    using (var codec = SKCodec.Create(skData))
                    {
                        return codec.EncodedOrigin;
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure the directory exists before any write into it.
        /// </summary>
        private void CreateDirectoryBeforeAccess(string path)
        {
            if (!_fileHelper.DirectoryExists(path))
            {
                _fileHelper.CreateDirectory(path);
            }
        }

        /// <summary>
        /// Adds a record for a newly saved file or updates the existing one with the same FilePath.
        /// Link ids from streamImageInfo are copied only when they are not empty, so saving again
        /// with an empty id never clears an id that is already stored. Either way the full list is
        /// written back to the directory's JSON file.
        /// </summary>
        private void CreateImageInfo(string directoryPath, string path, string thumbnailPath, ImageInfo streamImageInfo)
        {
            var imageInfos = GetImageInfos(directoryPath);
            var imageInfo = imageInfos.FirstOrDefault(x => x.FilePath.Equals(path));
            if (imageInfo == null)
            {
                var imageInfoToAdd = new ImageInfo
                {
                    FilePath = path,
                    FileName = _fileHelper.GetFileName(path),
                    ThumbnailFilePath = thumbnailPath,
                    DirectoryPath = GetDirectoryRelativePath(path),
                    ScaffoldId = streamImageInfo.ScaffoldId
                };

                if (!string.IsNullOrEmpty(streamImageInfo.WorkPackageId))
                {
                    imageInfoToAdd.WorkPackageId = streamImageInfo.WorkPackageId;
                }
                if (!string.IsNullOrEmpty(streamImageInfo.InspectionId))
                {
                    imageInfoToAdd.InspectionId = streamImageInfo.InspectionId;
                }
                if (!string.IsNullOrEmpty(streamImageInfo.RequestFormId))
                {
                    imageInfoToAdd.RequestFormId = streamImageInfo.RequestFormId;
                }
                if (!string.IsNullOrEmpty(streamImageInfo.MovementId))
                {
                    imageInfoToAdd.MovementId = streamImageInfo.MovementId;
                }

                imageInfos.Add(imageInfoToAdd);
            }
            else
            {
                if (!string.IsNullOrEmpty(streamImageInfo.WorkPackageId))
                {
                    imageInfo.WorkPackageId = streamImageInfo.WorkPackageId;
                }
                if (!string.IsNullOrEmpty(streamImageInfo.InspectionId))
                {
                    imageInfo.InspectionId = streamImageInfo.InspectionId;
                }
                if (!string.IsNullOrEmpty(streamImageInfo.RequestFormId))
                {
                    imageInfo.RequestFormId = streamImageInfo.RequestFormId;
                }
                if (!string.IsNullOrEmpty(streamImageInfo.MovementId))
                {
                    imageInfo.MovementId = streamImageInfo.MovementId;
                }
            }

            UpdateImageInfos(imageInfos, directoryPath);
        }

        /// <summary>
        /// Rewrites the whole JSON file from the given list. When the directory does not exist the
        /// path is empty and nothing is written, so no file or folder is created here.
        /// </summary>
        private void UpdateImageInfos(List<ImageInfo> imageInfos, string directoryPath)
        {
            var imageInfosFilePath = GetImageInfosFilePath(directoryPath);
            if (!string.IsNullOrEmpty(imageInfosFilePath))
            {
                var imageInfosString = JsonConvert.SerializeObject(imageInfos);
                _fileHelper.WriteAllText(imageInfosFilePath, imageInfosString);
            }
        }

        /// <summary>
        /// An empty string signals a missing directory to both readers and writers of the JSON
        /// list.
        /// </summary>
        private string GetImageInfosFilePath(string directoryPath)
        {
            if (!_fileHelper.DirectoryExists(directoryPath))
            {
                return string.Empty;
            }
            
            return _fileHelper.PathCombine(directoryPath, ImageInfo.IMAGES_INFO_FILE_NAME);
        }

        #endregion
    }
}
