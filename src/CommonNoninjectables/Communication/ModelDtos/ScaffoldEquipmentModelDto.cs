/*
 * Links one equipment item to one scaffold by their ids.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ScaffoldEquipmentModelDto : BaseModelDto
    {
        public long EquipmentId { get; set; }
        public long ScaffoldId { get; set; }
    }
}
