/*
 * Assigns one person to one team by their two ids.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class TeamWorkerModelDto : BaseModelDto
    {
        public long TeamId { get; set; }
        public long PersonId { get; set; }
    }
}
