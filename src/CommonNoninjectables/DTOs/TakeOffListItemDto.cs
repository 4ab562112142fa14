/*
 * Has the same shape as StandingMaterialListItemDto: string ids, the article number and
 * description, an integer quantity and the weight of a single article.
 */
namespace ZalreTia.CommonNoninjectables.DTOs;

public class TakeOffListItemDto
{
    public string ArticleId { get; set; }
    public string JobsiteUtilizedArticleId { get; set; }
    public string ArticleNumber { get; set; }
    public string ArticleDescription { get; set; }
    public int Quantity { get; set; }
    public double WeightOfOneArticle { get; set; }
}
