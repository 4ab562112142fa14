/*
 * Declares tracking of standard, over, double, from and to times per workerHoursId, an async save
 * for each kind and a CanBeSaved switch. TimeFrom and TimeTo accept null.
 */
namespace ZalreTia.Interfaces.Helpers;

public interface IWorkPackageSavingHoursHelper
{
    void CanBeSaved(bool value);
    Task SaveStandardTime();
    Task SaveOverTime();
    Task SaveDoubleTime();
    Task SaveTimeFrom();
    Task SaveTimeTo();
    void TrackStItem(string workerHoursId, TimeSpan standardTime);
    void TrackOtItem(string workerHoursId, TimeSpan overTime);
    void TrackDtItem(string workerHoursId, TimeSpan doubleTime);
    void TrackTimeFromItem(string workerHoursId, TimeSpan? timeFrom);
    void TrackTimeToItem(string workerHoursId, TimeSpan? timeTo);
}
