/*
 * A yard with a label, a type id, an active flag and a flag for booking on scaffolds.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class YardModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public long YardTypeId { get; set; }
        public bool BookOnScaffold { get; set; }
        public bool IsActive { get; set; }
    }
}
