/*
 * Places a jobsite-utilized article, whose id may be null, in a countsheet group at the position
 * given by ArticleOrder.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos;

public class CountsheetGroupJobsiteUtilizedArticleModelDto : BaseModelDto
{
    public long CountsheetGroupId { get; set; }
    public long? JobsiteUtilizedArticleId { get; set; }
    public int ArticleOrder { get; set; }
}
