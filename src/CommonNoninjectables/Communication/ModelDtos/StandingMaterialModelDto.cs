/*
 * Holds an integer quantity of one jobsite utilized article standing on one scaffold.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class StandingMaterialModelDto : BaseModelDto
    {
        public long ScaffoldId { get; set; }
        public long JobsiteUtilizedArticleId { get; set; }
        public int Quantity { get; set; }
    }
}
