/*
 * Carries an area's label and the id of the project it belongs to.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos;

public class AreaModelDto : BaseModelDto
{
    public string Label { get; set; }
    public long ProjectId { get; set; }
}
