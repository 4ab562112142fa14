/*
 * Describes an article used on a jobsite: its article id, number, label, optional weight and two
 * separate active flags.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class JobsiteUtilizedArticleModelDto : BaseModelDto
    {
        public long ArticleId { get; set; }
        public string Number { get; set; }
        public string Label { get; set; }
        public double? Weight { get; set; }
        public bool IsActive { get; set; }
        public bool IsMasterOrJobsiteSpecificArticleActive { get; set; }
    }
}
