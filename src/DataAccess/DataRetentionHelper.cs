/*
 * Works out sync window dates, stores them in app settings and reads them back. SaveSyncDates
 * writes three tick values derived from one download time: the time itself, that time minus the
 * retention period, and that time plus the upcoming-inspection period. Both periods come from
 * stored settings. Retention falls back to the defaults data service, and inspections fall back to
 * a 7-day constant. GetSyncDatesDto returns the stored ticks with the current periods, while
 * GetDataRetentionDate computes a cutoff from the current clock rather than from the stored ticks.
 */
using System;
using System.Threading.Tasks;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Consts;
using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.DataAccess
{
    public class DataRetentionHelper : IDataRetentionHelper
    {
        IDefaultsDataService _defaultsDataService;
        ILoggerManager _loggerManager;
        IAppSettingsHelper _appSettings;
        IConstService _consts;
        /// <summary>
        /// Fallback for the upcoming-inspection window when the app setting is absent; used by both
        /// SaveSyncDates and GetAppSettingSyncUpcomingInspectionTaskInDaysOrDefault.
        /// </summary>
        private const int SyncUpcomingInspectionTasksInDays = 7;

        public DataRetentionHelper(IDefaultsDataService defaultsDataService, ILoggerManager loggerManager, IAppSettingsHelper appSettings, IConstService consts)
        {
            _defaultsDataService = defaultsDataService;
            _loggerManager = loggerManager;
            _appSettings = appSettings;
            _consts = consts;
        }

        /// <summary>
        /// To be called only after a successful data download. Saves the following in AppSettings:
        /// LAST_SYNC_DATE_UTC_TICKS:
        /// SYNC_DATA_RETENTION_PERIOD_DATE_UTC_TICKS:
        /// INSPECTION_SYNC_DATE_UTC_TICKS:
        /// </summary>
        public async Task SaveSyncDates(DateTime lastDownloadTime)
        {
            _loggerManager.Start();
            // The download time's ticks are stored unchanged, whatever its DateTimeKind.
            _appSettings.SaveAppSetting(_consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS ?? "", lastDownloadTime.Ticks.ToString());

            int defaultSyncDataRetentionPeriodInDays = await _defaultsDataService.GetDefaultSyncDataRetentionPeriodInDays();
            int syncDataRetentionPeriodInDays = Convert.ToInt32(_appSettings.GetAppSettingOrDefault(_consts.AppSettings.SYNC_DATA_RETENTION_PERIOD_IN_DAYS, defaultSyncDataRetentionPeriodInDays.ToString()));
            // Negating the period moves back in time: a 30-day period and a download at noon store
            // ticks for noon 30 days earlier, with the time of day kept.
            _appSettings.SaveAppSetting(_consts.AppSettings.SYNC_DATA_RETENTION_PERIOD_DATE_UTC_TICKS ?? "", lastDownloadTime.AddDays(syncDataRetentionPeriodInDays * -1).Ticks.ToString());

            int syncUpcomingInspectionTasksInDays = Convert.ToInt32(_appSettings.GetAppSettingOrDefault(_consts.AppSettings.SYNC_UPCOMING_INSPECTION_TASKS_IN_DAYS, SyncUpcomingInspectionTasksInDays.ToString()));
            // Here the period is added, so with the default of 7 the stored date is one week after
            // the download.
            _appSettings.SaveAppSetting(_consts.AppSettings.INSPECTION_SYNC_DATE_UTC_TICKS ?? "", lastDownloadTime.AddDays(syncUpcomingInspectionTasksInDays).Ticks.ToString());

            _loggerManager.End();
        }

        /// <summary>
        /// Reads the retention period setting and falls back to the defaults data service's value,
        /// which is fetched on every call even when the setting exists. Stored text that is not an
        /// integer makes Convert.ToInt32 throw.
        /// </summary>
        public async Task<int> GetAppSettingSyncDataRetentionPeriodInDaysOrDefault()
        {
            _loggerManager.Start();
            int defaultSyncDataRetentionPeriodInDays = await _defaultsDataService.GetDefaultSyncDataRetentionPeriodInDays();
            int syncDataRetentionPeriodInDays = Convert.ToInt32(_appSettings.GetAppSettingOrDefault(_consts.AppSettings.SYNC_DATA_RETENTION_PERIOD_IN_DAYS, defaultSyncDataRetentionPeriodInDays.ToString()));
            _loggerManager.End();
            return syncDataRetentionPeriodInDays;
        }

        /// <summary>
        /// Gets the data retention date: the current UTC date minus the retention period plus one day. For example if the data retention period
        /// is 14 days and the current date is 3/15, the data retention date is 3/2.
        /// </summary>
        public async Task<DateTime> GetDataRetentionDate()
        {
            _loggerManager.Start(); 
            int syncDataRetentionPeriodInDays = await GetAppSettingSyncDataRetentionPeriodInDaysOrDefault();
            // Subtracting one counts today as the first day of the period: with 7 days, 6 days are
            // taken off, so the cutoff covers today and the six days before it.
            syncDataRetentionPeriodInDays = syncDataRetentionPeriodInDays - 1;
            DateTime utcNow = DateTime.UtcNow;
            utcNow = utcNow.AddDays(syncDataRetentionPeriodInDays * -1);
            // .Date drops the time of day, so the cutoff is midnight at the start of that day.
            var dataRetentionDate = utcNow.Date;
            _loggerManager.End();
            return dataRetentionDate;
        }

        /// <summary>
        /// Missing or empty tick settings, as before any SaveSyncDates call, are reported as the
        /// ticks of DateTime.MinValue so each string field is non-empty. The two periods are read
        /// live from settings, not from values saved with the ticks.
        /// </summary>
        public async Task<SyncDatesDto> GetSyncDatesDto()
        {
            _loggerManager.Start();
            string LastSyncDateUtcTicks = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.LAST_SYNC_DATE_UTC_TICKS, "");
            string SyncDataRetentionPeriodDateUtcTicks = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SYNC_DATA_RETENTION_PERIOD_DATE_UTC_TICKS, "");
            string upcomingInspectionSyncDateUtcTicks = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.INSPECTION_SYNC_DATE_UTC_TICKS, "");
            SyncDatesDto syncDatesDto = new SyncDatesDto
            {
                LastSyncDateUtcTicks = (!string.IsNullOrEmpty(LastSyncDateUtcTicks)) ? LastSyncDateUtcTicks : DateTime.MinValue.Ticks.ToString(),
                SyncDataRetentionPeriodDateUtcTicks = (!string.IsNullOrEmpty(SyncDataRetentionPeriodDateUtcTicks)) ? SyncDataRetentionPeriodDateUtcTicks : DateTime.MinValue.Ticks.ToString(),
                UpcomingInspectionSyncDateUtcTicks = (!string.IsNullOrEmpty(upcomingInspectionSyncDateUtcTicks)) ? upcomingInspectionSyncDateUtcTicks : DateTime.MinValue.Ticks.ToString(),
                SyncDataRetentionPeriodInDays = await GetAppSettingSyncDataRetentionPeriodInDaysOrDefault(),
                SyncUpcomingInspectionTasksInDays = GetAppSettingSyncUpcomingInspectionTaskInDaysOrDefault()
            };
            _loggerManager.End();
            return syncDatesDto;
        }

        /// <summary>
        /// Synchronous because its fallback is the local constant rather than a data service call;
        /// non-integer stored text makes Convert.ToInt32 throw.
        /// </summary>
        public int GetAppSettingSyncUpcomingInspectionTaskInDaysOrDefault()
        {
            return Convert.ToInt32(_appSettings.GetAppSettingOrDefault(_consts.AppSettings.SYNC_UPCOMING_INSPECTION_TASKS_IN_DAYS, SyncUpcomingInspectionTasksInDays.ToString()));
        }
    }
}
