/*
 * Fixes the drop-down logic to scaffold status items on the work package state.
 */
using ZalreTia.ViewModel.LEM.WorkPackagePage;

namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface IScaffoldStatusControlViewLogic : IDropDownControlViewLogic<ScaffoldStatusViewModel, WorkPackagePageState>
{
}
