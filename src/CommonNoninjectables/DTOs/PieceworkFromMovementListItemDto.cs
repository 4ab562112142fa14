/*
 * Piecework accessory row taken from a movement: number, label, a double quantity and its
 * measure-unit id.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    public class PieceworkFromMovementListItemDto
    {
        public string PieceworkAccessoryId { get; set; }

        public string ArticleNumber { get; set; }

        public string Label { get; set; }

        public double Quantity { get; set; }

        public int MeasureUnitId { get; set; }
    }
}
