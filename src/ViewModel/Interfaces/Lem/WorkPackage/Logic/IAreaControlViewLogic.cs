/*
 * Fixes the drop-down logic to area items on the work package state.
 */
using ZalreTia.ViewModel.LEM.WorkPackagePage;

namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface IAreaControlViewLogic : IDropDownControlViewLogic<AreaViewModel, WorkPackagePageState>
{
}
