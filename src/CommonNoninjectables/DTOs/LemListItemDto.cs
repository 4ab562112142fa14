/*
 * List row summarising one LEM entry: its date as text, the LEM and team, a label, and decimal
 * standard, overtime and double-time hours.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    using global::ZalreTia.CommonNoninjectables.Models;

    public class LemListItemDto
    {
        public string Date { get; set; }

        public string LemId { get; set; }

        public string TeamId { get; set; }

        public string TeamName { get; set; }

        public string Label { get; set; }

        public decimal StandardHours { get; set; }

        public decimal Overtime { get; set; }

        public decimal DoubleTime { get; set; }

        public bool IsHarmed { get; set; }

        /// <summary>
        /// Recomputed from LemId by LemModel.IsLocal on every read, so it always reflects the
        /// current LemId and is never stored.
        /// </summary>
        public bool IsLocalOnly => LemModel.IsLocal(LemId);

    }
}
