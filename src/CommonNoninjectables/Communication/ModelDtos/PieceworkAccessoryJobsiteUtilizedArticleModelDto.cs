/*
 * Links a piecework accessory to a jobsite utilized article by their two ids.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class PieceworkAccessoryJobsiteUtilizedArticleModelDto : BaseModelDto
    {
        public long PieceworkAccessoryId { get; set; }
        public long JobsiteUtilizedArticlesId { get; set; }
    }
}
