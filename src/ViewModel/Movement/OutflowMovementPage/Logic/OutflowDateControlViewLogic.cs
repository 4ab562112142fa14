/*
 * Decides whether the outflow date picker is enabled, what date it shows and which range it
 * allows, all from the outflow page state. The enabled answer depends on what triggered the state
 * change, and falls back to the stored DateIsEnabled flag only for other triggers.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Outflow;

namespace ZalreTia.ViewModel.Movement.OutflowMovementPage.Logic
{
    public class OutflowDateControlViewLogic : IOutflowDateControlViewLogic
    {
        private readonly IAppDataContainer _data;
        private readonly IMovementViewLogicHelper _helper;

        public OutflowDateControlViewLogic(IAppDataContainer data, IMovementViewLogicHelper helper)
        {
            _data = data;
            _helper = helper;
        }

        public bool GetControlIsEnabled(OutflowMovementPageState pageState)
        {
            if (pageState.ChangeSource == MovementChangeSource.LoadPage)
            {
                if (pageState.PageMode == PageMode.ReadOnly)
                {
                    return false;
                }

                return !pageState.IsReadyToSync;
            }

            // After the ready-to-sync toggle, a page opened from a work package keeps the date
            // locked even when the flag is cleared.
            if (pageState.ChangeSource == MovementChangeSource.IsReadyToSync)
            {
                if (pageState.InvokeSource == MovementInvokeSource.Workpackage)
                {
                    return false;
                }

                return !pageState.IsReadyToSync;
            }

            return pageState.DateIsEnabled;
        }

        public DateTime GetControlValue(OutflowMovementPageState pageState)
        {
            return pageState.Date;
        }

        /// <summary>
        /// Bounds the picker by copying the retention limits held in the page state into its
        /// minimum and maximum dates.
        /// </summary>
        public void SetDateRange(OutflowMovementPageState pageState)
        {
            pageState.MinimumDate = pageState.MinRetentionDate;
            pageState.MaximumDate = pageState.MaxRetentionDate;
        }
    }
}
