/*
 * Maps tbDCulture: a culture code and description, with flags for active and subscription-default
 * status.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDCulture")]
public class CultureModel : BaseModel
{
	public string Code { get; set; }

	public string Description { get; set; }

	public bool IsActive { get; set; }

	public bool IsDefaultForSubscription { get; set; }
}
