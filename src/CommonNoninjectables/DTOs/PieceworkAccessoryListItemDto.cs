/*
 * List row for one piecework accessory: its id, the work-package details it belongs to, article
 * number, label, fractional quantity and unit id.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    public class PieceworkAccessoryListItemDto
    {
        public string PieceworkAccessoryId { get; set; }

        public string PieceworkWorkPackageDetailsId { get; set; }

        public string ArticleNumber { get; set; }

        public string Label { get; set; }

        public double Quantity { get; set; }

        public int MeasureUnitId { get; set; }
    }
}
