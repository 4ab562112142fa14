/*
 * Link row in tbLCountsheetGroupJobsiteUtilizedArticles that pairs a countsheet group id with a
 * jobsite-utilized article id, with ArticleOrder giving its position.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbLCountsheetGroupJobsiteUtilizedArticles")]
public class CountsheetGroupJobsiteUtilizedArticleModel : BaseModel
{
	public string CountsheetGroupId { get; set; }

	public string JobsiteUtilizedArticleId { get; set; }

	public int ArticleOrder { get; set; }
}
