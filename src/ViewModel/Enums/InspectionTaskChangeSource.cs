/*
 * Names what triggered an inspection task page change; NotSet is the default.
 */
namespace ZalreTia.ViewModel.Enums;

public enum InspectionTaskChangeSource
{
    NotSet,
    SelectedProject,
    SelectedArea,
    SelectedScaffold,
    PlannedInspectionDate,
    LoadPage,
    IsReadyToSync
}
