/*
 * Declares the transfer date control's logic: an enabled flag and a DateTime value from the page
 * state, plus a void SetDateRange whose effect lands in state.
 */
using System;
using TransferMovementPageState = ZalreTia.ViewModel.Movement.TransferMovementPage.TransferMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Transfer {
    public interface ITransferDateControlViewLogic {
        bool GetControlIsEnabled( TransferMovementPageState pageState );
        DateTime GetControlValue( TransferMovementPageState pageState );

        void SetDateRange( TransferMovementPageState pageState );
    }
}
