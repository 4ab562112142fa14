/*
 * Uploads one article quantity for a movement detail. Quantity is an int here, while
 * ArticleQuantityValidationResult holds a long.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ContainerDtos
{
    public class UploadArticleOfMovementDtoCommunication
    {
        public long MovementDetailsId { get; set; }
        public long JobsiteUtilizedArticleId { get; set; }
        public int Quantity { get; set; }
    }
}
