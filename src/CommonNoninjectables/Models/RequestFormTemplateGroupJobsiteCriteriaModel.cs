/*
 * Link row in tbLRequestFormTemplateGroupJobsiteCriteria placing a jobsite-specific criterion in a
 * template group at a given Order.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbLRequestFormTemplateGroupJobsiteCriteria")]
public class RequestFormTemplateGroupJobsiteCriteriaModel : BaseModel
{
	#region Properties

	public string RequestFormTemplateGroupId { get; set; }
	public string JobsiteSpecificRequestFormCriteriaId { get; set; }
	public int Order { get; set; }

	#endregion
}
