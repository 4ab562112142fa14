/*
 * Maps the tbDCostCode1 table and adds no columns beyond those of CostCodeBaseModel.
 */
using ZalreTia.CommonNoninjectables.Models.Base;
using SQLite;

namespace ZalreTia.CommonNoninjectables.Models;

[Table("tbDCostCode1")]
public class CostCode1Model : CostCodeBaseModel { }
