/*
 * Maps tbDRequestFormTemplateGroup: a labeled group of a request form template, placed by Column
 * and Order.
 */
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDRequestFormTemplateGroup")]
public class RequestFormTemplateGroupModel : Base.BaseModel
{
	#region Properties

	public string RequestFormTemplateId { get; set; }
	public string Label { get; set; }
	public int Column { get; set; }
	public int Order { get; set; }

	#endregion
}
