/*
 * Fixes the drop-down logic to work type pairs on the work package page state.
 */
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.LEM.WorkPackagePage;

namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface IWorktypeControlViewLogic : IDropDownControlViewLogic<PairViewModel, WorkPackagePageState>
{
}
