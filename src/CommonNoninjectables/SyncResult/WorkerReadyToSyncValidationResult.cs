/*
 * Tracks three error flags for one worker hour entry. CheckError feeds them from time validation
 * results, and the entry reports ready to sync only when no flag is set.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.SyncResult;

public class WorkerReadyToSyncValidationResult
{
   public WorkerReadyToSyncValidationResult(string workerHourId)
   {
      WorkerHourId = workerHourId;
   }
   
   public string WorkerHourId { get; }

   public bool IsReadyToSync => (TimeFrameExceeded == false) 
      && (TooManyHours == false) 
      && (TotalHoursOverflow == false);

   public bool TimeFrameExceeded { get; private set; }
   public bool TooManyHours { get; private set; }
   public bool TotalHoursOverflow { get; private set; }

   /// <summary>
   /// None clears all flags, but each error code sets only its own flag and leaves the others.
   /// Errors therefore accumulate across calls: TooManyHours then TimeFrameExceeded leaves both
   /// true, and IsReadyToSync stays false until a None result arrives.
   /// </summary>
   public void CheckError(WorkerHoursTimeValidateResult workerHoursTimeValidateResult)
   {
      switch (workerHoursTimeValidateResult.ErrorCode)
      {
         case WorkerHoursTimeValidateResultCode.None:
            TimeFrameExceeded = false;
            TooManyHours = false;
            TotalHoursOverflow = false;
            break;
         case WorkerHoursTimeValidateResultCode.TimeFrameExceeded:
            TimeFrameExceeded = true;
            break;
         case WorkerHoursTimeValidateResultCode.TooManyHours:
            TooManyHours = true;
            break;
         case WorkerHoursTimeValidateResultCode.TotalHoursOverflow:
            TotalHoursOverflow = true;
            break;
         // Any other code throws ArgumentOutOfRangeException and leaves the flags unchanged.
         default:
            throw new ArgumentOutOfRangeException();
      }
   }
}
