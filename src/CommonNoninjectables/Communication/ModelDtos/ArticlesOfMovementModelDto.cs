/*
 * Links an article to a movement's details record with a quantity; the jobsite-utilized article
 * link may be null.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos;

public class ArticlesOfMovementModelDto : BaseModelDto
{
    public long MovementDetailsId { get; set; }
    public long ArticleId { get; set; }
    public long? JobsiteUtilizedArticleId { get; set; }
    public long Quantity { get; set; }
}
