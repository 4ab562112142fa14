/*
 * Declares the inflow comment control's logic: from the inflow page state it yields an enabled
 * flag and a string value.
 */
using InflowMovementPageState = ZalreTia.ViewModel.Movement.InflowMovementPage.InflowMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow {
    public interface IInflowCommentControlViewLogic {
        bool GetControlIsEnabled( InflowMovementPageState pageState );
        string GetControlValue( InflowMovementPageState pageState );
    }
}
