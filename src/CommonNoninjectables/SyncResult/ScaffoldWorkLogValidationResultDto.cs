/*
 * Marks whether the work log of one scaffold on one day is valid.
 */
namespace ZalreTia.CommonNoninjectables.SyncResult
{
    public class ScaffoldWorkLogValidationResultDto
    {
        public long ScaffoldId { get; set; }
        public DateTime Day { get; set; }
        public bool IsValid { get; set; }
    }
}
