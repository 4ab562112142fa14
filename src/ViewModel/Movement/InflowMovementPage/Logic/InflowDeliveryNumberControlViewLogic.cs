/*
 * Supplies the inflow delivery number control, enabled only when the page is not read-only and the
 * movement is not yet marked ready to sync; its value comes straight from page state.
 */
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow;

namespace ZalreTia.ViewModel.Movement.InflowMovementPage.Logic
{
    public class InflowDeliveryNumberControlViewLogic : IInflowDeliveryNumberControlViewLogic
    {
        public bool GetControlIsEnabled(InflowMovementPageState pageState)
        {
            return pageState.PageMode != Enums.PageMode.ReadOnly && !pageState.IsReadyToSync;
        }

        public string GetControlValue(InflowMovementPageState pageState)
        {
            return pageState.DeliveryNumber;
        }
    }
}
