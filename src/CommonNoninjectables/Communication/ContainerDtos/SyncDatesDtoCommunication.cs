/*
 * Carries sync windows counted in days, several sync moments as UTC tick counts, and a
 * diagnostic-mode flag.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ContainerDtos
{
    public class SyncDatesDtoCommunication
    {
        public int SyncDataRetentionPeriodInDays { get; set; }
        public int SyncUpcomingInspectionTasksInDays { get; set; }
        /// <summary>
        /// Tick values use DateTime.Ticks units of 100 nanoseconds; build a DateTime with
        /// DateTimeKind.Utc from them.
        /// </summary>
        public long LastSyncDateUtcTicks { get; set; }
        public long UpcomingInspectionSyncDateUtcTicks { get; set; }
        public long SyncDataRetentionPeriodDateUtcTicks { get; set; }
        public bool DiagnosticMode { get; set; }
    }
}
