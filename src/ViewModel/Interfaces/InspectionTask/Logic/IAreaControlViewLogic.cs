/*
 * Fixes the generic drop-down logic to area items on the inspection task page state.
 */
using ZalreTia.ViewModel.LEM.WorkPackagePage;
using ZalreTia.ViewModel.Inspections.InspectionTaskPage;

namespace ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

public interface IAreaControlViewLogic : IDropDownControlViewLogic<AreaViewModel, InspectionTaskPageState>
{
}
