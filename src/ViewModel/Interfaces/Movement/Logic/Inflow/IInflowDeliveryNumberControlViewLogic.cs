/*
 * Declares the inflow delivery number control's logic: from the page state it yields an enabled
 * flag and a string value.
 */
using InflowMovementPageState = ZalreTia.ViewModel.Movement.InflowMovementPage.InflowMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow {
    public interface IInflowDeliveryNumberControlViewLogic {
        bool GetControlIsEnabled( InflowMovementPageState pageState );
        string GetControlValue( InflowMovementPageState pageState );
    }
}
