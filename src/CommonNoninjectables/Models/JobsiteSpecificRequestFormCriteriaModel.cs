/*
 * Maps tbDJobsiteSpecificRequestFormCriteria: a jobsite's settings for one request form field.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDJobsiteSpecificRequestFormCriteria")]
public class JobsiteSpecificRequestFormCriteriaModel : BaseModel
{
	#region Properties

	public string RequestFormFieldDictionaryId { get; set; }

	public string DefaultCriteria { get; set; }

	/// <summary>
	/// Mandatory and the three workflow flags are separate bool columns, each false by default.
	/// </summary>
	public bool Mandatory { get; set; }

	public bool Workflow1 { get; set; }

	public bool WorkFlow2 { get; set; }

	public bool WorkFlow3 { get; set; }

	#endregion
}
