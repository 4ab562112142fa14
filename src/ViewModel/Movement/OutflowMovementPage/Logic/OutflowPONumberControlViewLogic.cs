/*
 * Supplies the outflow PO number field's value and enabled flag from the page state, locking it in
 * read-only mode or once marked ready to sync.
 */
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow;

namespace ZalreTia.ViewModel.Movement.OutflowMovementPage.Logic
{
    public class OutflowPONumberControlViewLogic : IOutflowPONumberControlViewLogic
    {
        public bool GetControlIsEnabled(OutflowMovementPageState pageState)
        {
            return pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
        }

        public string GetControlValue(OutflowMovementPageState pageState)
        {
            return pageState.PONumber;
        }
    }
}
