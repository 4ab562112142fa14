/*
 * Pairs a jobsite height entry's double ModValue with optional decimal lower and upper boundaries.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class ModHeightScaffoldModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public double ModValue { get; set; }
        public long JobsiteId { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Either boundary may be null.
        /// </summary>
        public decimal? LowerBoundary { get; set; }
        public decimal? UpperBoundary { get; set; }
    }
}
