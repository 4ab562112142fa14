/*
 * Describes one stored picture: the ids of the records it may belong to, where the image, its
 * thumbnail and its directory sit, a comment, and flags for being changed and uploaded.
 */
namespace ZalreTia.CommonNoninjectables.Classes
{
    public class ImageInfo
    {
        /// <summary>
        /// These two statics are not readonly, so an assignment anywhere changes them for every
        /// caller.
        /// </summary>
        public static string IMAGE_EXTENTION = "jpg";
        public static string IMAGES_INFO_FILE_NAME = "imagesInfo.json";

        /// <summary>
        /// The owner ids are strings here, while UploadPictureDtoCommunication carries them as
        /// nullable longs, so values must be converted between the two.
        /// </summary>
        public string ScaffoldId { get; set; }
        public string WorkPackageId { get; set; }
        public string InspectionId { get; set; }
        public string RequestFormId { get; set; }
        public string MovementId { get; set; }
        public string FilePath { get; set; }
        public string FileName { get; set; }
        public string ThumbnailFilePath { get; set; }
        public string DirectoryPath { get; set; }
        public bool Updated { get; set; }
        public string Comment { get; set; }
        public bool IsUploaded { get; set; }
    }
}
