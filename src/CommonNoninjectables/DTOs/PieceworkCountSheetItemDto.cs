/*
 * Count-sheet row for a piecework accessory: number, description, group, a measure-unit id and a
 * quantity that can hold fractions.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    public class PieceworkCountSheetItemDto
    {
        public string PieceworkAccessoryId { get; set; }

        public string ArticleNumber { get; set; }

        public string Description { get; set; }

        public string GroupName { get; set; }

        public int MeasureUnitId { get; set; }

        public double Quantity { get; set; }
    }
}
