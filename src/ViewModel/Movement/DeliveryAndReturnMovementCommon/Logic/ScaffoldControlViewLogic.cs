/*
 * Supplies the scaffold drop-down on delivery and return movement pages, computing its choices,
 * selected item and enabled, visible and mandatory flags from the page state. In read-only mode
 * the choices shrink to the current selection. Otherwise scaffolds from the data container are
 * filtered and turned into drop-down items that name their project and area. When requisitions on
 * jobsite are enabled, only scaffolds that have a requisition of a type mapped to the movement
 * type, and that lie within the retention window, are offered. After a requisition change, the
 * selected item follows that requisition's scaffold.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;

namespace ZalreTia.ViewModel.Movement.DeliveryAndReturnMovementCommon.Logic
{
    public class ScaffoldControlViewLogic : IScaffoldControlViewLogic
    {
        private readonly IAppDataContainer _data;
        private readonly IMovementViewLogicHelper _helper;

        public ScaffoldControlViewLogic(IAppDataContainer data, IMovementViewLogicHelper helper)
        {
            this._data = data;
            this._helper = helper;
        }

        public List<DropDownViewModel> GetControlSourceData(DeliveryAndReturnMovementPageState pageState)
        {
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                // Read-only pages list just the saved scaffold, or nothing when none is set.
                return pageState.SelectedScaffold != null ? new List<DropDownViewModel> { pageState.SelectedScaffold } : new List<DropDownViewModel>();
            }
            // No date is passed here, so only the requisition type and retention filters apply.
            return CreateScaffoldViewModelList(FilterScaffoldModels(pageState.MovementType, null, pageState.MinRetentionDate, pageState.MaxRetentionDate));
        }

        /// <summary>
        /// Returns the container's full scaffold list when requisitions on jobsite are off.
        /// Otherwise a scaffold qualifies if any one of its requisitions meets all the conditions.
        /// </summary>
        private List<ScaffoldModel> FilterScaffoldModels(string movementType, DateTime? date, DateTime minRetentionDate, DateTime maxRetentionDate)
        {
            List<ScaffoldModel> scaffoldModels;
            if (_helper.IsRequisitionOnJobsiteEnabled)
            {
                // These rows map the movement type to the requisition types that count for it.
                var defaultMovementTypeModels = _data.DefaultMovementTypeModels.Where(x => x.MovementTypeId == movementType).ToList();
                if (date != null)
                {
                    // With a date, the requisition must have neither Date nor ActualDate, or one
                    // of them on or before the date. It must also have no non-deleted timeline
                    // entry at 100 percent, or every 100 percent entry for it, deleted ones
                    // included, must be booked on or after the date. Convert.ToDateTime throws on
                    // text it cannot parse.
                    scaffoldModels = _data.ScaffoldModels.Where(s => _data.RequisitionModels.Any(r => r.ScaffoldId == s.Id
                     && defaultMovementTypeModels.Any(z => z.RequisitionTypeId == r.RequisitionTypeId)
                     && ((string.IsNullOrEmpty(r.Date) && string.IsNullOrEmpty(r.ActualDate))
                     || ((!string.IsNullOrEmpty(r.Date) && Convert.ToDateTime(r.Date) <= date.Value) || (!string.IsNullOrEmpty(r.ActualDate) && Convert.ToDateTime(r.ActualDate) <= date.Value)))
                     && (!_data.ScaffoldTimelineModels.Any(y => y.SourceRequisitionId == r.Id && !y.IsDeleted && y.Percent == 100)
                     || _data.ScaffoldTimelineModels.Where(z => z.SourceRequisitionId == r.Id && z.Percent == 100).All(z => Convert.ToDateTime(z.BookingDate) >= date.Value)))).ToList();
                }
                else
                {
                    scaffoldModels = _data.ScaffoldModels.Where(s => _data.RequisitionModels.Any(r => r.ScaffoldId == s.Id
                     && defaultMovementTypeModels.Any(z => z.RequisitionTypeId == r.RequisitionTypeId))).ToList();
                }
                // The retention check runs last, once for each scaffold left after the requisition
                // filter.
                scaffoldModels = scaffoldModels.Where(s => _helper.IsScaffoldInRetentionPeriod(s.Id, movementType, minRetentionDate, maxRetentionDate)).ToList();
            }
            else
            {
                scaffoldModels = _data.ScaffoldModels;
            }
            return scaffoldModels;
        }

        /// <summary>
        /// Keeps the user's pick when the scaffold itself changed. After a requisition change it
        /// switches to that requisition's scaffold, and falls back to the current selection if none
        /// is found.
        /// </summary>
        public DropDownViewModel GetControlSelectedItem(DeliveryAndReturnMovementPageState pageState)
        {
            if (_helper.IsScaffoldChangeSource(pageState))
            {
                return pageState.SelectedScaffold;
            }

            if (_helper.IsRequisitionChangeSource(pageState))
            {
                var scaffoldModel = _helper.GetScaffoldModelByRequisition(pageState);
                if (scaffoldModel != null)
                {
                    return CreateScaffoldViewModel(scaffoldModel);
                }
            }

            return pageState.SelectedScaffold;
        }

        public bool GetControlIsVisible(DeliveryAndReturnMovementPageState pageState)
        {
            return true;
        }

        /// <summary>
        /// The workpackage check must come before the general load case; otherwise a preselected
        /// requisition or scaffold would leave the field editable on load.
        /// </summary>
        public bool GetControlIsEnabled(DeliveryAndReturnMovementPageState pageState)
        {
            if (pageState.ChangeSource == MovementChangeSource.LoadPage && pageState.InvokeSource == MovementInvokeSource.Workpackage)
            {
                if (pageState.SelectedRequisition != null || pageState.SelectedScaffold != null)
                {
                    return false;
                }
            }

            if (pageState.ChangeSource == MovementChangeSource.LoadPage)
            {
                return pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
            }
            else if (pageState.ChangeSource == MovementChangeSource.IsReadyToSync)
            {
                // A ready-to-sync change also locks the field for pages opened from a workpackage.
                return pageState.InvokeSource != MovementInvokeSource.Workpackage && pageState.PageMode != PageMode.ReadOnly && !pageState.IsReadyToSync;
            }
            else
            {
                // Any other change keeps the enabled state already stored in the page state.
                return pageState.ScaffoldIsEnabled;
            }
        }

        public bool GetControlIsMandatory(DeliveryAndReturnMovementPageState pageState)
        {
            // The field counts as mandatory only while no scaffold is selected.
            return pageState.SelectedScaffold == null;
        }

        private List<DropDownViewModel> CreateScaffoldViewModelList(List<ScaffoldModel> dataScaffoldModels)
        {
            return dataScaffoldModels.Select(CreateScaffoldViewModel).ToList();
        }

        private DropDownViewModel CreateScaffoldViewModel(ScaffoldModel scaffoldModel)
        {
            // Single throws if the area, or the project of that area, is missing or appears more
            // than once in the container.
            var area = _data.AreaModels.Single(x => x.Id == scaffoldModel.AreaId);
            var project = _data.ProjectModels.Single(x => x.Id == area.ProjectId);

            // The description joins the project and area labels with three spaces, so project P1
            // and area A2 give "P1   A2".
            return new DropDownViewModel()
            {
                Id = scaffoldModel.Id,
                Label = scaffoldModel.Label,
                Description = project.Label + "   " + area.Label,
                IsDeleted = scaffoldModel.IsDeleted
            };
        }
    }
}
