/*
 * Maps tbDJobsiteUtilizedArticles: an article as used on a jobsite, with its own number, label and
 * weight.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDJobsiteUtilizedArticles")]
public class JobsiteUtilizedArticleModel : BaseModel
{
	#region Properties

	public string ArticleId { get; set; }

	public string Number { get; set; }

	public string Label { get; set; }

	public double? Weight { get; set; }

	public bool IsActive { get; set; }

	/// <summary>
	/// Stored as its own column next to IsActive; nothing here derives one flag from the other.
	/// </summary>
	public bool IsMasterOrJobsiteSpecificArticleActive { get; set; }

	#endregion
}
