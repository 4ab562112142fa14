/*
 * Maps tbDRequestFormFieldDictionary: a request form field's display name, database field name and
 * which of its settings may be changed.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDRequestFormFieldDictionary")]
public class RequestFormFieldDictionaryModel : BaseModel
{
	#region Properties

	public string Name { get; set; }

	public string DatabaseFieldName { get; set; }

	/// <summary>
	/// Each Is...Changeable flag governs one setting and is stored as its own bool column, false by
	/// default.
	/// </summary>
	public bool IsNameChangeable { get; set; }

	public bool IsWorkflow1Changeable { get; set; }

	public bool IsWorkflow2Changeable { get; set; }

	public bool IsWorkflow3Changeable { get; set; }

	public bool IsMandatoryChangeable { get; set; }

	#endregion
}
