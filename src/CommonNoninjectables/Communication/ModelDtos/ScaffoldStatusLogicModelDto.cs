/*
 * Holds one parent-to-child link between two scaffold statuses, given by their ids.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ScaffoldStatusLogicModelDto : BaseModelDto
    {
        public long ParentStatusId { get; set; }
        public long ChildStatusId { get; set; }
    }
}
