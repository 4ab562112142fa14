/*
 * Supplies the inflow PO number control, enabled only when the page is not read-only and the
 * movement is not yet marked ready to sync; its value comes from page state.
 */
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow;

namespace ZalreTia.ViewModel.Movement.InflowMovementPage.Logic
{
    public class InflowPONumberControlViewLogic : IInflowPONumberControlViewLogic
    {
        public bool GetControlIsEnabled(InflowMovementPageState pageState)
        {
            return pageState.PageMode != Enums.PageMode.ReadOnly && !pageState.IsReadyToSync;
        }

        public string GetControlValue(InflowMovementPageState pageState)
        {
            return pageState.PONumber;
        }
    }
}
