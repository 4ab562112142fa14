/*
 * Gives the work package comment control's enabled state and text from WorkPackagePageState.
 */
using ZalreTia.ViewModel.LEM.WorkPackagePage;

namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface ICommentControlViewLogic
{
    bool GetControlIsEnabled(WorkPackagePageState pageState);
    string GetControlValue(WorkPackagePageState pageState);
}
