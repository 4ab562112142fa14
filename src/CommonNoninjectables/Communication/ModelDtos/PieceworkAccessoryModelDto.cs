/*
 * Describes a piecework accessory: label, abbreviation, measure unit id, article number and an
 * active flag.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class PieceworkAccessoryModelDto : BaseModelDto
    {
        public string Label { get; set; }
        public string Abbreviation { get; set; }
        public long MeasureUnitId { get; set; }
        public bool IsActive { get; set; }
        public string ArticleNumber { get; set; }
    }
}
