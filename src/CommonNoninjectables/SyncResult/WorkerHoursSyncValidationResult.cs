/*
 * Carries separate text messages from validating one person's worker hours: the worker, the
 * classification, and regular, overtime and double hours.
 */
using System.Runtime.CompilerServices;
using ZalreTia.CommonNoninjectables.Interfaces;

namespace ZalreTia.CommonNoninjectables.SyncResult;

public class WorkerHoursSyncValidationResult : ISyncValidationResult
{
   public string PersonId { get; set; }
   public string WorkerMessage { get; set; }
   public string WorkerClassificationMessage { get; set; }
   public string RegularHoursMessage { get; set; }
   public string OvertimeHoursMessage { get; set; }
   public string DoubleHoursMessage { get; set; }
}
