/*
 * Maps the tbDCostCode3 table and adds no columns beyond those of CostCodeBaseModel.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDCostCode3")]
public class CostCode3Model : CostCodeBaseModel { }
