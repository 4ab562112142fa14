/*
 * Builds the text that view models show for a work package, a worker, a worker-hours validation
 * result and a date. Each method stands alone and holds no state. The async methods load records
 * through the manager or data service passed in by the caller, rather than through fields.
 */
using ZalreTia.CommonNoninjectables.SyncResult;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Interfaces;
using System.Globalization;

namespace ZalreTia.ViewModel.Common
{
    public class DisplayFormatHelper : IDisplayFormatHelper
    {
        public async Task<string> GetWorkPackageToDisplay(IWorkPackageManager workPackageManager, IScaffoldDataService scaffoldDataService, string workPackageId)
        {
            var scaffoldToDisplay = string.Empty;

            var workPackage = await workPackageManager.Get(workPackageId);
            var workType = await workPackageManager.GetWorkType(workPackage.WorkTypeId);
            var workTypeToDisplay = workType.Label;

            // The scaffold is only looked up when the work package has one; otherwise the caption
            // is the work type alone.
            if (workPackage.ScaffoldId != null)
            {
                var scaffold = await scaffoldDataService.Get(workPackage.ScaffoldId);
                scaffoldToDisplay = scaffold.Label;
            }

            // For example, work type "Erect" with scaffold "S-12" gives "Erect - S-12". An empty
            // scaffold label gives just "Erect". A null work type label gives an empty string.
            return !string.IsNullOrEmpty(scaffoldToDisplay) ? $"{workTypeToDisplay} - {scaffoldToDisplay}" : workTypeToDisplay ?? string.Empty;
        }

        public async Task<string> GetWorkerNameToDisplay(IPersonManager personManager, string personId)
        {
            var person = await personManager.Get(personId);
            if (person != null)
                return $"{person.FirstName} {person.LastName}";
            return string.Empty;
        }

        public string GetWorkerHoursToDisplay(WorkerHoursSyncValidationResult workerHoursValidationResult)
        {
            // Each non-empty message is followed by ", ", so the string always ends with a
            // separator unless every message is empty.
            var workerHoursToDisplay = (!string.IsNullOrEmpty(workerHoursValidationResult.WorkerMessage) ? workerHoursValidationResult.WorkerMessage + ", " : string.Empty) +
                (!string.IsNullOrEmpty(workerHoursValidationResult.WorkerClassificationMessage) ? workerHoursValidationResult.WorkerClassificationMessage + ", " : string.Empty) +
                (!string.IsNullOrEmpty(workerHoursValidationResult.RegularHoursMessage) ? workerHoursValidationResult.RegularHoursMessage + ", " : string.Empty) +
                (!string.IsNullOrEmpty(workerHoursValidationResult.OvertimeHoursMessage) ? workerHoursValidationResult.OvertimeHoursMessage + ", " : string.Empty) +
                (!string.IsNullOrEmpty(workerHoursValidationResult.DoubleHoursMessage) ? workerHoursValidationResult.DoubleHoursMessage + ", " : string.Empty);

            // Drops the trailing ", ". For example, "A, B, " becomes "A, B", and all-empty input
            // stays "".
            return workerHoursToDisplay.EndsWith(", ") ? workerHoursToDisplay.Remove(workerHoursToDisplay.Length - 2) : workerHoursToDisplay;
        }

        public string DateToCultureDisplayShortFormat(string strDate)
        {
            if (string.IsNullOrEmpty(strDate))
                return string.Empty;

            // Parsing uses the current culture, and input that cannot be parsed yields an empty
            // string rather than an error.
            if (DateTime.TryParse(strDate, out var result))
                return result.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);

            return string.Empty;
        }
    }
}
