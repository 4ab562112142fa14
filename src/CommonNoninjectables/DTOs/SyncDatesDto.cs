/*
 * Holds sync periods counted in days, three UTC tick values stored as strings, and a diagnostic
 * mode flag.
 */
namespace ZalreTia.CommonNoninjectables.DTOs;

public class SyncDatesDto
{
    public int SyncDataRetentionPeriodInDays { get; set; }
    
    public int SyncUpcomingInspectionTasksInDays { get; set; }
    
    public string LastSyncDateUtcTicks { get; set; }
    
    public string UpcomingInspectionSyncDateUtcTicks { get; set; }
    
    public string SyncDataRetentionPeriodDateUtcTicks { get; set; }

    public bool DiagnosticMode { get; set; }
}
