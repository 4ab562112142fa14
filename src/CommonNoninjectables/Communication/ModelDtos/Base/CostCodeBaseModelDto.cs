/*
 * Adds a label, a description and an active flag to the base id and deletion fields.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base
{
    public class CostCodeBaseModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }
}
