/*
 * Fixes the generic drop-down logic to project pairs on the inspection task page state.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Inspections.InspectionTaskPage;

namespace ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

public interface IProjectControlViewLogic : IDropDownControlViewLogic<PairViewModel, InspectionTaskPageState>
{
}
