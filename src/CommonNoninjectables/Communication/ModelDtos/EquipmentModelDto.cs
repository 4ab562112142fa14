/*
 * Holds an equipment label and an IsSetByDefault value that is typed as a string, not a bool.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class EquipmentModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public string IsSetByDefault { get; set; }
    }
}
