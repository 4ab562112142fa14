/*
 * Decides whether the requisition comment is visible and supplies its text from page state.
 */
using ZalreTia.ViewModel.LEM.WorkPackagePage;

namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

public interface IRequisitionCommentControlViewLogic
{
    bool GetControlIsVisible(WorkPackagePageState pageState);
    string GetControlValue(WorkPackagePageState pageState);
}
