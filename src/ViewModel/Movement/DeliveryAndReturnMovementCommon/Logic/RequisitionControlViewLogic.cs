/*
 * Works out the requisition picker on the delivery and return movement page: which requisitions it
 * lists, which one is selected, and whether it is shown, enabled and mandatory. Each getter reads
 * only the page state and the helper's flags. GetControlSourceData picks a source list based on
 * what triggered the change: the selected requisition's scaffold, the selected scaffold, or every
 * requisition in the app data container. It filters that list by movement type and then by date or
 * retention period, and joins it to scaffolds to build view models. GetControlIsEnabled is passed
 * into that filter, so a disabled picker skips the date narrowing.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic
{
    /// <summary>
    /// Holds no state of its own. Every answer is recomputed from the page state passed in and from
    /// the shared container and helper.
    /// </summary>
    public class RequisitionControlViewLogic : IRequisitionControlViewLogic
    {
        private readonly IAppDataContainer _data;
        private readonly IMovementViewLogicHelper _helper;
        private readonly IAppDataContainerService _appDataContainerService;

        public RequisitionControlViewLogic(IAppDataContainer data, IMovementViewLogicHelper helper, IAppDataContainerService appDataContainerService)
        {
            _data = data;
            _helper = helper;
            _appDataContainerService = appDataContainerService;
        }

        public List<RequisitionViewModel> GetControlSourceData(DeliveryAndReturnMovementPageState pageState)
        {
            // With the feature off, the list is empty whatever the page state is, matching
            // GetControlIsVisible and GetControlIsMandatory.
            if (!_helper.IsRequisitionOnJobsiteEnabled)
            {
                return new List<RequisitionViewModel>();
            }

            // A read-only page offers only the stored selection, or nothing if none is stored.
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                return pageState.SelectedRequisition != null
                    ? new List<RequisitionViewModel> { pageState.SelectedRequisition }
                    : new List<RequisitionViewModel>();
            }

            // Clamps the date into the MinimumDate to MaximumDate range. For example, Date 12 with
            // Maximum 10 gives 10. Both checks compare the original pageState.Date, and the
            // minimum check runs second, so it wins if both match. A null Date fails both lifted
            // comparisons and stays null.
            var date = pageState.Date;

            if (pageState.Date > pageState.MaximumDate)
            {
                date = pageState.MaximumDate;
            }

            if (pageState.Date < pageState.MinimumDate)
            {
                date = pageState.MinimumDate;
            }

            // After a requisition change, the list is rebuilt from the scaffold of the selected
            // requisition. If none is selected, the selected scaffold is used instead. With
            // neither, control falls through to the later checks.
            if (_helper.IsRequisitionChangeSource(pageState))
            {
                if (pageState.SelectedRequisition != null)
                {
                    var r = _appDataContainerService.GetRequisitions(pageState.SelectedRequisition.Scaffold.Id);

                    r = FilterRequisitionsByMovementTypeAndDate(r, pageState.MovementType, date, pageState.MinRetentionDate, pageState.MaxRetentionDate, GetControlIsEnabled(pageState));

                    return CreateRequisitionViewModelList(r);
                }

                if (pageState.SelectedScaffold != null)
                {
                    var r = _appDataContainerService.GetRequisitions(pageState.SelectedScaffold.Id);

                    r = FilterRequisitionsByMovementTypeAndDate(r, pageState.MovementType, date, pageState.MinRetentionDate, pageState.MaxRetentionDate, GetControlIsEnabled(pageState));

                    return CreateRequisitionViewModelList(r);
                }
            }

            // With no scaffold chosen, every requisition in the container is offered, still
            // filtered by movement type and date.
            if (_helper.IsScaffoldChangeSource(pageState) || _helper.IsLoadPageChangeSource(pageState))
            {
                if (pageState.SelectedScaffold != null)
                {
                    var r = _appDataContainerService.GetRequisitions(pageState.SelectedScaffold.Id);

                    r = FilterRequisitionsByMovementTypeAndDate(r, pageState.MovementType, date, pageState.MinRetentionDate, pageState.MaxRetentionDate, GetControlIsEnabled(pageState));

                    return CreateRequisitionViewModelList(r);
                }

                var r1 = FilterRequisitionsByMovementTypeAndDate(_data.RequisitionModels, pageState.MovementType, date, pageState.MinRetentionDate, pageState.MaxRetentionDate, GetControlIsEnabled(pageState));

                return CreateRequisitionViewModelList(r1);
            }

            // This branch filters with pageState.Date as given, not the clamped date used above.
            if (_helper.IsDateChangeSource(pageState))
            {
                if (pageState.SelectedScaffold != null)
                {
                    var r = _appDataContainerService.GetRequisitions(pageState.SelectedScaffold.Id);

                    r = FilterRequisitionsByMovementTypeAndDate(r, pageState.MovementType, pageState.Date, pageState.MinRetentionDate, pageState.MaxRetentionDate, GetControlIsEnabled(pageState));

                    return CreateRequisitionViewModelList(r);
                }

                var r1 = FilterRequisitionsByMovementTypeAndDate(_data.RequisitionModels, pageState.MovementType, pageState.Date,
                    pageState.MinRetentionDate, pageState.MaxRetentionDate, GetControlIsEnabled(pageState));

                return CreateRequisitionViewModelList(r1);
            }

            // Any other change source keeps the list already on the page.
            return pageState.RequisitionList;
        }

        public RequisitionViewModel GetControlSelectedItem(DeliveryAndReturnMovementPageState pageState)
        {
            // Clearing the scaffold also clears the shown selection, even though
            // pageState.SelectedRequisition may still hold a value.
            if (_helper.IsScaffoldChangeSource(pageState) && pageState.SelectedScaffold == null)
            {
                return null;
            }

            return pageState.SelectedRequisition;
        }

        public bool GetControlIsVisible(DeliveryAndReturnMovementPageState pageState)
        {
            return _helper.IsRequisitionOnJobsiteEnabled;
        }

        public bool GetControlIsEnabled(DeliveryAndReturnMovementPageState pageState)
        {
            // Opening from a work package with a requisition or scaffold already chosen locks the
            // picker before the switch runs.
            if (pageState.ChangeSource == MovementChangeSource.LoadPage
                && pageState.InvokeSource == MovementInvokeSource.Workpackage
                && (pageState.SelectedRequisition != null || pageState.SelectedScaffold != null))
            {
                return false;
            }

            switch (pageState.ChangeSource)
            {
                case MovementChangeSource.LoadPage:
                    return pageState.PageMode != PageMode.ReadOnly
                           && !pageState.IsReadyToSync
                           && pageState.SelectedScaffold != null;
                // This guarded case must stay above the plain IsReadyToSync case, because the
                // first matching case wins.
                case MovementChangeSource.IsReadyToSync
                    when pageState.InvokeSource == MovementInvokeSource.Workpackage:
                    return false;
                case MovementChangeSource.IsReadyToSync:
                    return pageState.PageMode != PageMode.ReadOnly
                           && !pageState.IsReadyToSync
                           && pageState.SelectedScaffold != null;
                case MovementChangeSource.SelectedScaffold:
                    return pageState.SelectedScaffold != null;
                // Other change sources keep the enabled flag already stored in the page state.
                default:
                    return pageState.RequisitionIsEnabled;
            }
        }

        public bool GetControlIsMandatory(DeliveryAndReturnMovementPageState pageState)
        {
            return _helper.IsRequisitionOnJobsiteEnabled;
        }

        /// <summary>
        /// Returns the requisitions allowed for the movement type. When the picker is enabled, it
        /// also keeps only those valid for the date, or only those within the retention period when
        /// there is no date.
        /// </summary>
        private List<RequisitionModel> FilterRequisitionsByMovementTypeAndDate(
            List<RequisitionModel> requisitionModels, string movementType,
            DateTime? date, DateTime minRetentionDate, DateTime maxRetentionDate,
            bool controlIsEnabled)
        {
            // A requisition is kept only if its RequisitionTypeId appears among the default
            // entries for this movement type. If no such entries exist, the result is empty.
            var defaultMovementTypeModels = _data.DefaultMovementTypeModels
                .Where(x => x.MovementTypeId == movementType).ToList();

            var r = requisitionModels.Where(x => defaultMovementTypeModels.Any(z => z.RequisitionTypeId == x.RequisitionTypeId))
                .ToList();

            if (!controlIsEnabled)
            {
                return r;
            }

            if (date.HasValue)
            {
                // Keeps a requisition whose Date and ActualDate are both empty, or whose Date or
                // ActualDate is on or before the date. It must also have no undeleted 100 percent
                // timeline entry, or have every 100 percent entry (deleted ones included) booked
                // on or after the date. Example: date 10 March, Date 1 March, a 100 percent entry
                // booked 5 March gives exclusion. Convert.ToDateTime throws FormatException on
                // unparsable text.
                r = r.Where(x => ((string.IsNullOrEmpty(x.Date) && string.IsNullOrEmpty(x.ActualDate)) 
                            || (!string.IsNullOrEmpty(x.Date) && Convert.ToDateTime(x.Date) <= date.Value) 
                            || (!string.IsNullOrEmpty(x.ActualDate) && Convert.ToDateTime(x.ActualDate) <= date.Value))
                    && (!_data.ScaffoldTimelineModels.Any(y => y.SourceRequisitionId == x.Id && !y.IsDeleted && y.Percent == 100) || 
                        (_data.ScaffoldTimelineModels.Where(z => z.SourceRequisitionId == x.Id && z.Percent == 100)).All(z => Convert.ToDateTime(z.BookingDate) >= date.Value))).ToList();
            }
            else
            {
                // With no date, the helper's retention check decides, using the movement type and
                // the retention bounds.
                r = r.Where(r => _helper.IsRequisitionInRetentionPeriod(r, movementType, minRetentionDate, maxRetentionDate)).ToList();
            }

            return r;
        }

        private List<RequisitionViewModel> CreateRequisitionViewModelList(List<RequisitionModel> requisitionModels)
        {
            // The inner join drops requisitions whose ScaffoldId matches no scaffold, and yields
            // one view model per matching scaffold.
            return requisitionModels
                .Join(_data.ScaffoldModels, r => r.ScaffoldId, s => s.Id, (requisition, scaffold) => new { Requisition = requisition, Scaffold = scaffold })
                .Select(x => new RequisitionViewModel
                {
                    Id = x.Requisition.Id,
                    Label = x.Requisition.Label,
                    IsDeleted = x.Requisition.IsDeleted,
                    Scaffold = new PairViewModel
                    {
                        Id = x.Scaffold.Id,
                        IsDeleted = x.Scaffold.IsDeleted,
                        Label = x.Scaffold.Label,
                    },
                    ActualDate = x.Requisition.ActualDate,
                    RequisitionDate = x.Requisition.Date
                })
                .ToList();
        }
    }
}
