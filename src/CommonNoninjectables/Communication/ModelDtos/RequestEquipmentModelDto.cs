/*
 * Links one equipment item to one request by their ids.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class RequestEquipmentModelDto : BaseModelDto
    {
        public long EquipmentId { get; set; }
        public long RequestId { get; set; }
    }
}
