/*
 * Decides whether the inflow date picker is editable and which dates it may offer, reading
 * everything from the page state. The enabled rule depends on what triggered the refresh: a page
 * load, a ready-to-sync toggle, or any other change. Any other change falls back to the flag
 * already stored in the state. SetDateRange writes the retention bounds into the picker range.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.Inflow;
using System;

namespace ZalreTia.ViewModel.Movement.InflowMovementPage.Logic
{
    public class InflowDateControlViewLogic : IInflowDateControlViewLogic
    {
        private readonly IAppDataContainer _data;
        private readonly IMovementViewLogicHelper _helper;

        public InflowDateControlViewLogic(IAppDataContainer data, IMovementViewLogicHelper helper)
        {
            _data = data;
            _helper = helper;
        }

        public bool GetControlIsEnabled(InflowMovementPageState pageState)
        {
            if (pageState.ChangeSource == MovementChangeSource.LoadPage)
            {
                if (pageState.PageMode == PageMode.ReadOnly)
                {
                    return false;
                }

                return !pageState.IsReadyToSync;
            }

            // After a ready-to-sync toggle, a movement opened from a work package keeps the date
            // locked even when it is unmarked; otherwise the date unlocks once ready-to-sync is
            // cleared.
            if (pageState.ChangeSource == MovementChangeSource.IsReadyToSync)
            {
                if (pageState.InvokeSource == MovementInvokeSource.Workpackage)
                {
                    return false;
                }

                return !pageState.IsReadyToSync;
            }

            // For every other change source the stored flag is returned unchanged, so edits to
            // other controls do not re-evaluate the date's enablement.
            return pageState.DateIsEnabled;
        }

        public DateTime GetControlValue(InflowMovementPageState pageState)
        {
            return pageState.Date;
        }

        /// <summary>
        /// Mutates the state in place by copying the retention bounds into the picker limits; run
        /// it before the picker reads MinimumDate and MaximumDate.
        /// </summary>
        public void SetDateRange(InflowMovementPageState pageState)
        {
            pageState.MinimumDate = pageState.MinRetentionDate;

            pageState.MaximumDate = pageState.MaxRetentionDate;
        }
    }
}
