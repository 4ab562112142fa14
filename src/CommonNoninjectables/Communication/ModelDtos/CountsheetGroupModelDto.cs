/*
 * Carries a countsheet group's label together with its GroupOrder integer.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos;

public class CountsheetGroupModelDto : BaseModelDto
{
    public string Label { get; set; }
    public int GroupOrder { get; set; }
}
