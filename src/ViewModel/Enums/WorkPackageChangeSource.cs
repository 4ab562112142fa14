/*
 * Names what triggered a work package page change; NotSet is the default value.
 */
namespace ZalreTia.ViewModel.Enums;

public enum WorkPackageChangeSource
{
    NotSet,
    SelectedScaffold,
    SelectedRequisition,
    SelectedWorkType,
    SelectedProject,
    SelectedArea,
    SelectedScaffoldStatus,
    SelectedCostCode,
    Completion,
    LoadPage
}
