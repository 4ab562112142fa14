/*
 * Carries one picture as bytes, with a comment, a file label and the nullable ids of the records
 * it may belong to.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ContainerDtos
{
    public class UploadPictureDtoCommunication
    {
        /// <summary>
        /// The ids are nullable, so an owner that isn't set stays null rather than 0.
        /// </summary>
        public long? ScaffoldId { get; set; }
        public long? WorkPackageId { get; set; }
        public long? InspectionId { get; set; }
        public long? RequestId { get; set; }
        public long? MovementId { get; set; }
        public string Comment { get; set; }
        public byte[] Picture { get; set; }
        public string FileLabel { get; set; }
    }
}
