/*
 * Turns ids and sync results into display strings. The async lookups take the manager or data
 * service they need as arguments. Worker hours and date formatting are synchronous, and the date
 * arrives as a string.
 */
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.CommonNoninjectables.SyncResult;

namespace ZalreTia.ViewModel.Interfaces;

public interface IDisplayFormatHelper
{
    Task<string> GetWorkPackageToDisplay(IWorkPackageManager workPackageManager, IScaffoldDataService scaffoldDataService, string workPackageId);
    Task<string> GetWorkerNameToDisplay(IPersonManager personManager, string personId);
    string GetWorkerHoursToDisplay(WorkerHoursSyncValidationResult workerHoursValidationResult);
    string DateToCultureDisplayShortFormat(string strDate);
}
