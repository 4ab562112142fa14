/*
 * Links one movement to one movement reason by their two ids.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class MovementDetailsModelDto : BaseModelDto
    {
        public long MovementId { get; set; }
        public long MovementReasonId { get; set; }
    }
}
