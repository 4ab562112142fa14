/*
 * Carries a culture's code and description, plus flags for whether it is active and whether it is
 * the subscription default.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos;

public class CultureModelDto : BaseModelDto
{
    public string Code { get; set; }
    public string Description { get; set; }
    public bool IsActive { get; set; }
    public bool IsDefaultForSubscription { get; set; }
}
