/*
 * Maps a requisition type to a movement type, whose id may be null, with a free-text comment.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos;

public class DefaultMovementTypeModelDto : BaseModelDto
{
    public long RequisitionTypeId { get; set; }
    public long? MovementTypeId { get; set; }
    public string Comment { get; set; }
}
