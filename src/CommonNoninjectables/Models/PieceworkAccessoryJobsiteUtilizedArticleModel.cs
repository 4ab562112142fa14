/*
 * Link row in tbLPieceworkAccessoryJobsiteUtilizedArticle pairing a piecework accessory id with a
 * jobsite-utilized article id.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbLPieceworkAccessoryJobsiteUtilizedArticle")]
public class PieceworkAccessoryJobsiteUtilizedArticleModel : BaseModel
{
	#region Properties

	public string PieceworkAccessoryId { get; set; }
	public string JobsiteUtilizedArticlesId { get; set; }

	#endregion
}
