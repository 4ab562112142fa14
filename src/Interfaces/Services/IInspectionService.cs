/*
 * Formats labels and decides whether the ready-to-sync control is enabled. The decision is made
 * either from an InspectionTaskModel or from a task state, scaffold id and planned date.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Services;

public interface IInspectionService
{
    string FormatLabel(string label);
    Task<bool> IsReadyToSyncControlEnabled(InspectionTaskModel inspectionTaskModel);
    bool IsReadyToSyncControlEnabled(InspectionTaskState inspectionTaskState, string scaffoldId, DateTime? plannedInspectionDate);
}
