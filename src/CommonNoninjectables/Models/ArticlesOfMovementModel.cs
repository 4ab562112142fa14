/*
 * Maps a row of tbDArticlesOfMovement, tying a quantity of an article to a movement-details row by
 * string ids.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDArticlesOfMovement")]
public class ArticlesOfMovementModel : BaseModel
{
	#region properties

	public string MovementDetailsId { get; set; }
	public string ArticleId { get; set; }
	public string JobsiteUtilizedArticleId { get; set; }
	public int Quantity { get; set; }

	/// <summary>
	/// Nullable, so a row can hold no weight at all, while Quantity always has a value and defaults
	/// to 0.
	/// </summary>
	public double? Weight { get; set; }

	#endregion
}
