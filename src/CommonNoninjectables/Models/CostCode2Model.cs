/*
 * Maps the tbDCostCode2 table and adds no columns beyond those of CostCodeBaseModel.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDCostCode2")]
public class CostCode2Model : CostCodeBaseModel { }
