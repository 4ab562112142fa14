/*
 * Supplies sync dates and a retention cutoff; GetDataRetentionDate returns a DateTime that can be
 * passed as IRepository's dataRetentionDate argument.
 */
using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.DataServices;

public interface IDataRetentionHelper
{
    Task SaveSyncDates(DateTime lastDownloadTime);
    int GetAppSettingSyncUpcomingInspectionTaskInDaysOrDefault();
    Task<DateTime> GetDataRetentionDate();
    Task<SyncDatesDto> GetSyncDatesDto();
    Task<int> GetAppSettingSyncDataRetentionPeriodInDaysOrDefault();
}
