/*
 * Count-sheet row for one jobsite article: its ids, number, description and group name, an integer
 * quantity and the weight of a single article.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    public class CountSheetItemDto
    {
        public string ArticleId { get; set; }

        public string JobsiteUtilizedArticleId { get; set; }

        public string ArticleNumber { get; set; }

        public string ArticleDescription { get; set; }

        public string GroupName { get; set; }

        public int Quantity { get; set; }

        public double WeightOfOneArticle { get; set; }
    }
}
