/*
 * Maps tbDEquipment: a labeled equipment entry with an IsSetByDefault flag; Label fulfils
 * ILabeledBaseModel.
 */
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDEquipment")]
public class EquipmentModel : BaseModel, ILabeledBaseModel
{
	#region Properties

	public string Label { get; set; }

	public bool IsSetByDefault { get; set; }

	#endregion
}
