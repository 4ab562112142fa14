/*
 * Maps tbDProjects: a project with only a Label, which fulfils ILabeledBaseModel.
 */
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDProjects")]
public class ProjectModel : BaseModel, ILabeledBaseModel
{
	#region Properties
	public string Label { get; set; }

	#endregion
}
