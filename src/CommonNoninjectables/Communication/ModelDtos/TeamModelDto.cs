/*
 * Describes a team: a label and an optional leader id.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class TeamModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public long? LeaderId { get; set; }
    }
}
