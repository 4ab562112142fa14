/*
 * Shows the current requisition's comment in a page control, visible only when that comment is
 * non-empty; with no requisition the control is hidden and its value is null.
 */
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic
{
    public class RequisitionCommentControlViewLogic : IRequisitionCommentControlViewLogic
    {
        bool IRequisitionCommentControlViewLogic.GetControlIsVisible(WorkPackagePageState pageState)
        {
            return !String.IsNullOrEmpty(pageState.Requisition?.Comment);
        }

        public string GetControlValue(WorkPackagePageState pageState)
        {
            return pageState.Requisition?.Comment;
        }
    }
}
