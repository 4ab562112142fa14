/*
 * Declares the transfer comment control's logic: from the transfer page state it yields an enabled
 * flag and a string value.
 */
using TransferMovementPageState = ZalreTia.ViewModel.Movement.TransferMovementPage.TransferMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer {
    public interface ITransferCommentControlViewLogic {
        bool GetControlIsEnabled( TransferMovementPageState pageState );
        string GetControlValue( TransferMovementPageState pageState );
    }
}
