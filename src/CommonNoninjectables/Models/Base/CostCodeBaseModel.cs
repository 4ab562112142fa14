/*
 * Base for cost-code models, adding a label, description and active flag to the id and deleted
 * flag.
 */
namespace ZalreTia.CommonNoninjectables.Models.Base
{
    using global::ZalreTia.CommonNoninjectables.Interfaces;

    public abstract class CostCodeBaseModel : BaseModel, ILabeledBaseModel
    {
        public string Label { get; set; }

        public string Description { get; set; }

        public bool IsActive { get; set; }
    }
}
