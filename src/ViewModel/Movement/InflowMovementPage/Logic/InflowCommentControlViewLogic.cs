/*
 * Supplies the inflow page's comment control: it is editable only when the page is not read-only
 * and the movement is not yet marked ready to sync, and it shows the comment held in page state.
 */
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow;

namespace ZalreTia.ViewModel.Movement.InflowMovementPage.Logic
{
    public class InflowCommentControlViewLogic : IInflowCommentControlViewLogic
    {
        public bool GetControlIsEnabled(InflowMovementPageState pageState)
        {
            return pageState.PageMode != Enums.PageMode.ReadOnly && !pageState.IsReadyToSync;
        }

        public string GetControlValue(InflowMovementPageState pageState)
        {
            return pageState.Comment;
        }
    }
}
