/*
 * Maps a row of the tbDArticle table: an article's number, label, optional weight and active flag.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDArticle")]
public class ArticleModel : BaseModel
{
	#region Properties

	public string Number { get; set; }

	public string Label { get; set; }

	public double? Weight { get; set; }

	public bool IsActive { get; set; }

	#endregion
}
