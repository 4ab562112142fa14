/*
 * Holds a scaffold work log entry whose Day is kept as a string.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ScaffoldWorkLogModelDto : BaseModelDto
    {
        public long ScaffoldId { get; set; }
        public string Day { get; set; }
    }
}
