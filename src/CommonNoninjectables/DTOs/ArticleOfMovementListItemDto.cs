/*
 * List row for one article in a movement: its movement, article and jobsite-article ids, an
 * integer quantity, number, description and a weight.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    public class ArticleOfMovementListItemDto
    {
        public string ArticleOfMovementId { get; set; }

        public int Quantity { get; set; }

        public string ArticleId { get; set; }

        public string JobsiteUtilizedArticleId { get; set; }

        public string ArticleNumber { get; set; }

        public string ArticleDescription { get; set; }

        public double ArticleWeight { get; set; }
    }
}
