/*
 * Declares the outflow PO number control's logic: from the page state it yields an enabled flag
 * and a string value.
 */
using OutflowMovementPageState = ZalreTia.ViewModel.Movement.OutflowMovementPage.OutflowMovementPageState;

namespace ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow {
    public interface IOutflowPONumberControlViewLogic {
        bool GetControlIsEnabled( OutflowMovementPageState pageState );
        string GetControlValue( OutflowMovementPageState pageState );
    }
}
