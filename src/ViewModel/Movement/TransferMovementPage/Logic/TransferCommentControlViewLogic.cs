/*
 * Makes the transfer comment editable unless the page is read-only or already marked ready to
 * sync, and shows the comment held in the page state.
 */
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer;

namespace ZalreTia.ViewModel.Movement.TransferMovementPage.Logic;

public class TransferCommentControlViewLogic : ITransferCommentControlViewLogic
{
    public bool GetControlIsEnabled(TransferMovementPageState pageState)
    {
        return pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
    }

    public string GetControlValue(TransferMovementPageState pageState)
    {
        return pageState.Comment;
    }
}
