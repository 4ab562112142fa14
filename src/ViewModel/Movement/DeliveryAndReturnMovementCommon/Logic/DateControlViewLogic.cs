/*
 * Decides whether the movement date control is editable, supplies its value, and computes the
 * allowed date range. The enabled decision depends on which change triggered the update. The range
 * combines requisition and scaffold bounds from the helper with the retention window stored in the
 * page state. SetDateRange writes MinimumDate and MaximumDate directly into the page state it is
 * given rather than returning them.
 */
using GalaSoft.MvvmLight;
using ZalreTia.CommonNoninjectables;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using ZalreTia.ViewModel.Common;
using System;

namespace ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic
{
    public class DateControlViewLogic : IDateControlViewLogic
    {
        #region Fields

        private readonly IAppDataContainer _data;
        private readonly IMovementViewLogicHelper _helper;

        #endregion

        public DateControlViewLogic(
            IAppDataContainer data,
            IMovementViewLogicHelper helper
        )
        {
            _data = data;
            _helper = helper;
        }

        public bool GetControlIsEnabled(DeliveryAndReturnMovementPageState pageState)
        {
            // After the page loads, or after a scaffold or requisition is picked, any selected
            // scaffold or requisition fixes the date. Otherwise the date is editable until the
            // movement is ready to sync.
            if (pageState.ChangeSource == MovementChangeSource.LoadPage
                || pageState.ChangeSource == MovementChangeSource.SelectedRequisition
                || pageState.ChangeSource == MovementChangeSource.SelectedScaffold)
            {
                if (pageState.SelectedRequisition != null || pageState.SelectedScaffold != null)
                {
                    return false;
                }

                return !pageState.IsReadyToSync;
            }

            if (pageState.ChangeSource == MovementChangeSource.IsReadyToSync)
            {
                // On a ready-to-sync change, a movement invoked from a work package keeps the date
                // locked regardless of selections.
                if (pageState.InvokeSource == MovementInvokeSource.Workpackage)
                {
                    return false;
                }

                if (pageState.SelectedRequisition != null || pageState.SelectedScaffold != null)
                {
                    return false;
                }

                return !pageState.IsReadyToSync;
            }

            // Any other change source, including NotSet, falls back to the flag stored in the
            // state.
            return pageState.DateIsEnabled;
        }

        public DateTime GetControlValue(DeliveryAndReturnMovementPageState pageState)
        {
            return pageState.Date;
        }

        public void SetDateRange(DeliveryAndReturnMovementPageState pageState)
        {
            //Note: This logic is only applied if Requisition On Jobsite Selection is enabled.
            if (_helper.IsRequisitionOnJobsiteEnabled)
            {
                // MinValue and MaxValue mark a missing bound, so a helper result equal to either
                // is treated as no limit.
                var reqMinDate = System.DateTime.MinValue;
                var reqMaxDate = System.DateTime.MaxValue;
                var scaffoldMinDate = System.DateTime.MinValue;
                var scaffoldMaxDate = System.DateTime.MaxValue;

                var minDate = System.DateTime.MinValue;
                var maxDate = System.DateTime.MaxValue;

                if (pageState.SelectedScaffold != null)
                {
                    scaffoldMinDate = _helper.GetScaffoldMinDate(pageState.SelectedScaffold.Id, pageState.MovementType);
                    scaffoldMaxDate = _helper.GetScaffoldMaxDate(pageState.SelectedScaffold.Id, pageState.MovementType);
                }

                if (pageState.SelectedRequisition != null)
                {
                    var reqViewModel = pageState.SelectedRequisition;

                    // The helper takes a RequisitionModel, so one is rebuilt from the view model's
                    // id and dates, plus its scaffold id when a scaffold is present.
                    var reqModel = new RequisitionModel
                    {
                        Id = reqViewModel.Id,
                        ActualDate = reqViewModel.ActualDate,
                        Date = reqViewModel.RequisitionDate,
                    };

                    if (reqViewModel.Scaffold != null)
                    {
                        reqModel.ScaffoldId = reqViewModel.Scaffold.Id;
                    }

                    reqMinDate = _helper.GetRequisitionMinDate(reqModel);
                    reqMaxDate = _helper.GetRequisitionMaxDate(reqModel);
                }

                // A requisition bound takes precedence over a scaffold bound, and each end is
                // decided independently. The minimum can therefore come from the requisition while
                // the maximum comes from the scaffold.
                if (reqMinDate != System.DateTime.MinValue)
                {
                    minDate = reqMinDate;
                }
                else if (scaffoldMinDate != System.DateTime.MinValue)
                {
                    minDate = scaffoldMinDate;
                }

                if (reqMaxDate != System.DateTime.MaxValue)
                {
                    maxDate = reqMaxDate;
                }
                else if (scaffoldMaxDate != System.DateTime.MaxValue)
                {
                    maxDate = scaffoldMaxDate;
                }

                // The tighter bound wins on each side. For example, a retention minimum of ten
                // days ago and a requisition minimum of fifteen days ago give a minimum of ten
                // days ago.
                pageState.MinimumDate = pageState.MinRetentionDate > minDate
                    ? pageState.MinRetentionDate
                    : minDate;

                pageState.MaximumDate = pageState.MaxRetentionDate < maxDate
                    ? pageState.MaxRetentionDate
                    : maxDate;

                // If the combined bounds cross, for example when a requisition maximum is earlier
                // than the retention minimum, the selection bounds are dropped and the plain
                // retention window is used.
                if (pageState.MaximumDate < pageState.MinimumDate)
                {
                    pageState.MinimumDate = pageState.MinRetentionDate;
                    pageState.MaximumDate = pageState.MaxRetentionDate;
                }
            }
            //If Requisition On Jobsite isn't enabled use the retention dates as Min and Max.
            else
            {
                pageState.MinimumDate = pageState.MinRetentionDate;
                pageState.MaximumDate = pageState.MaxRetentionDate;
            }
        }
    }
}
