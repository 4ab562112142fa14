/*
 * Declares a distinct cost-code type that adds nothing to its shared base.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos;

public class CostCode1ModelDto : CostCodeBaseModelDto;
