/*
 * Maps tbDModTypeOfScaffoldAvailableLoadClass: a labeled load class entry with an active flag.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDModTypeOfScaffoldAvailableLoadClass")]
public class ModTypeOfScaffoldAvailableLoadClassModel : BaseModel
{
	#region Properties

	public string Label { get; set; }

	public bool IsActive { get; set; }

	#endregion
}
