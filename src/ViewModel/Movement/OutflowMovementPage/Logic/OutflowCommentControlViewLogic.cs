/*
 * Supplies the outflow comment field's enabled flag and value, both read directly from the shared
 * outflow page state.
 */
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow;

namespace ZalreTia.ViewModel.Movement.OutflowMovementPage.Logic
{
    public class OutflowCommentControlViewLogic : IOutflowCommentControlViewLogic
    {
        /// <summary>
        /// The field locks in read-only mode and once the movement is marked ready to sync.
        /// </summary>
        public bool GetControlIsEnabled(OutflowMovementPageState pageState)
        {
            return pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
        }

        public string GetControlValue(OutflowMovementPageState pageState)
        {
            return pageState.Comment;
        }
    }
}
