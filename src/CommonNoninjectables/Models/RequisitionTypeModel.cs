/*
 * Labelled requisition type that does not derive from BaseModel and has no Table or PrimaryKey
 * attribute, so it declares Id and IsDeleted itself.
 */
using SQLite;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.CommonNoninjectables.Models.Base;

namespace ZalreTia.CommonNoninjectables.Models
{
    public class RequisitionTypeModel : ILabeledBaseModel
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public bool IsDeleted { get; set; }
    }
}
