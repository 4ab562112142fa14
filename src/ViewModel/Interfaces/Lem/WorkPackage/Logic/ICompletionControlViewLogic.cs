/*
 * Computes the work package completion control's integer value and its visible, mandatory and
 * enabled states, each from WorkPackagePageState.
 */
using ZalreTia.ViewModel.LEM.WorkPackagePage;

namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface ICompletionControlViewLogic
{
    int GetControlValue(WorkPackagePageState pageState);
    bool GetControlIsVisible(WorkPackagePageState pageState);
    bool GetControlIsMandatory(WorkPackagePageState pageState);
    bool GetControlIsEnabled(WorkPackagePageState pageState);
}
