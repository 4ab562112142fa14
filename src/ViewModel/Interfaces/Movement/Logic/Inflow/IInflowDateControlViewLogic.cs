/*
 * Declares the inflow date control's logic: an enabled flag and a DateTime value read from the
 * page state, plus a void SetDateRange that acts only through state.
 */
using System;
using InflowMovementPageState = ZalreTia.ViewModel.Movement.InflowMovementPage.InflowMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow {
    public interface IInflowDateControlViewLogic {
        bool GetControlIsEnabled( InflowMovementPageState pageState );
        DateTime GetControlValue( InflowMovementPageState pageState );

        void SetDateRange( InflowMovementPageState pageState );
    }
}
