/*
 * Link row in tbLRequestJobsiteAdditionalCondition pairing a request id with a jobsite additional
 * condition id.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbLRequestJobsiteAdditionalCondition")]
public class RequestJobsiteAdditionalConditionModel : BaseModel
{
	public string RequestId { get; set; }

	public string JobsiteAdditionalConditionId { get; set; }
	/// <summary>
	/// Computed, not stored: true for a null Id or one starting with "_".
	/// </summary>
	[Ignore]
	public bool IsLocalOnly => Id is null || Id.StartsWith("_");
}
