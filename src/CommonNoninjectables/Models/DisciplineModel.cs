/*
 * Maps tbDDiscipline: a labeled discipline with an active flag; Label also fulfils
 * ILabeledBaseModel.
 */
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDDiscipline")]
public class DisciplineModel : BaseModel, ILabeledBaseModel
{
	#region Properties

	public string Label { get; set; }

	public bool IsActive { get; set; }

	#endregion Properties
}
