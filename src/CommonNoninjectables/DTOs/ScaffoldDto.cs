/*
 * Bundles a scaffold, its state, a unit id and its equipment and additional-condition lists; every
 * member is nullable and settable.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.CommonNoninjectables.DTOs;

public class ScaffoldDto
{
    public ScaffoldModel? ScaffoldModel { get; set; }
    public ScaffoldStateModel? ScaffoldStateModel { get; set; }
    public string? UnitId { get; set; }
    public List<ScaffoldEquipmentModel>? ScaffoldEquipmentModelList { get; set; }
    public List<ScaffoldAdditionalConditionModel>? ScaffoldAdditionalConditionModelList { get; set; }
}
