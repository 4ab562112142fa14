/*
 * Identifies a scaffold work log by scaffold id, label and day, all kept as strings.
 */
using ZalreTia.CommonNoninjectables.Interfaces;

namespace ZalreTia.CommonNoninjectables.SyncResult;

public class WorkLogSyncValidationResult : ISyncValidationResult
{
   public string ScaffoldId { get; set; }

   public string ScaffoldLabel { get; set; }
   
   public string Day { get; set; }
}
