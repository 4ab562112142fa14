/*
 * Declares the outflow date control's logic: an enabled flag and a DateTime value from the page
 * state, plus a void SetDateRange whose effect lands in state.
 */
using System;
using OutflowMovementPageState = ZalreTia.ViewModel.Movement.OutflowMovementPage.OutflowMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow {
    public interface IOutflowDateControlViewLogic {
        bool GetControlIsEnabled( OutflowMovementPageState pageState );
        DateTime GetControlValue( OutflowMovementPageState pageState );

        void SetDateRange( OutflowMovementPageState pageState );
    }
}
