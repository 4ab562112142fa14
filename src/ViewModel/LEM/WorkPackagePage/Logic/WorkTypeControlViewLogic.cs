/*
 * Works out the work-type drop-down on the work package page from the page state: its list, its
 * selected item, and whether it is enabled or mandatory. The injected helper reports which control
 * caused the current change and resolves the selected scaffold. The data container supplies the
 * work type, requisition, scaffold status and status-logic models. Each method checks its cases in
 * a fixed order and returns at the first match. Every work type model is turned into a fresh
 * id/label pair through CreateWorkTypeViewModel.
 */
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic
{
    public class WorkTypeControlViewLogic : IDropDownControlViewLogic<PairViewModel, WorkPackagePageState>, IWorktypeControlViewLogic
    {
        IAppDataContainer _data;
        IWorkPackageViewLogicHelper _helper;
        public WorkTypeControlViewLogic(IAppDataContainer data, IWorkPackageViewLogicHelper helper)
        {
            _data = data;
            _helper = helper;
        }

        public List<PairViewModel> GetControlSourceData(WorkPackagePageState pageState)
        {
            // In read-only mode the list holds at most the current work type, so no other choice
            // is offered.
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                if (pageState.WorkType != null)
                    return new List<PairViewModel>() { pageState.WorkType };
                else
                    return new List<PairViewModel>();
            }

            // A completion change reuses the list already held in the page state instead of
            // rebuilding it.
            if (_helper.IsCompletionChangeSource(pageState))
            {
                return pageState.WorkTypes;
            }

            var selectedScaffold = _helper.GetScaffoldModel(pageState);
            // A scaffold change that left no scaffold selected falls back to the work types not
            // bookable on scaffolds.
            if (_helper.IsScaffoldChangeSource(pageState) && selectedScaffold == null)
            {
                return _data.WorkTypeModels.Where(x => !x.IsBookableOnScaffolds).OrderBy(x => x.OrderId).Select(CreateWorkTypeViewModel).ToList();
            }
            else if (_helper.IsWorkTypeChangeSource(pageState) && pageState.WorkType == null)
            {
                // The user cleared the work type: with a scaffold the list follows the status
                // logic, otherwise the non-scaffold list is used.
                if (selectedScaffold == null)
                    return _data.WorkTypeModels.Where(x => !x.IsBookableOnScaffolds).OrderBy(x => x.OrderId).Select(CreateWorkTypeViewModel).ToList();
                else
                    return GetAvailableStatusesFromStatusLogic(selectedScaffold).Select(CreateWorkTypeViewModel).ToList();
            }

            if (pageState.Requisition != null)
            {
                // If the requisition id is not found, requisition is null and Equals(null) is
                // false for every work type, so the list comes back empty.
                var requisition = _data.RequisitionModels.FirstOrDefault(x => x.Id.Equals(pageState.Requisition.Id));
                return _data.WorkTypeModels
                            .Where(x => x.ScaffoldStatusId != null && x.ScaffoldStatusId.Equals(requisition?.ScaffoldStatusId))
                            .OrderBy(x => x.OrderId).Select(CreateWorkTypeViewModel).ToList();
            }

            // A selected scaffold without a requisition limits the list to the types its status
            // allows.
            if (selectedScaffold != null)
            {
                return GetAvailableStatusesFromStatusLogic(selectedScaffold).Select(CreateWorkTypeViewModel).ToList();
            }

            return _data.WorkTypeModels.Where(x => !x.IsBookableOnScaffolds).OrderBy(x => x.OrderId).Select(CreateWorkTypeViewModel).ToList();
        }

        /// <summary>
        /// Checks change sources first, so a change to the scaffold, work type or requisition can
        /// reset the selection before the stored values are used.
        /// </summary>
        public PairViewModel GetControlSelectedItem(WorkPackagePageState pageState)
        {
            if (_helper.IsScaffoldChangeSource(pageState))
            {
                var selectedScaffold = _helper.GetScaffoldModel(pageState);
                // After a scaffold change, the work type mapped to the scaffold's status is
                // preselected, and the selection is cleared when there is none.
                if (selectedScaffold?.ScaffoldStatusId != null)
                {
                    var workTypeModel = _helper.GetWorkTypeModelByScaffoldStatusId(selectedScaffold.ScaffoldStatusId);
                    if (workTypeModel != null)
                    {
                        return CreateWorkTypeViewModel(workTypeModel);
                    }
                }
                return null;
            }
            else if (_helper.IsWorkTypeChangeSource(pageState) && pageState.WorkType == null)
            {
                // A work type the user just cleared stays empty rather than being refilled from
                // the requisition.
                return null;
            }
            else if (_helper.IsRequisitionChangeSource(pageState) && pageState.Requisition == null)
            {
                return null;
            }

            // A requisition takes precedence over the stored work type because it fixes which
            // status the type must match.
            if (pageState.Requisition != null)
            {
                return GetWorkTypeByRequisition(pageState);
            }
            return pageState.WorkType;
        }

        public bool GetControlIsVisible(WorkPackagePageState pageState)
        {
            return true;
        }

        public bool GetControlIsEnabled(WorkPackagePageState pageState)
        {
            return !(pageState.PageMode == PageMode.ReadOnly);
        }

        public bool GetControlIsMandatory(WorkPackagePageState pageState)
        {
            // The mandatory marker shows only while no work type is chosen.
            return pageState.WorkType == null; 
        }

        private PairViewModel GetWorkTypeByRequisition(WorkPackagePageState pageState)
        {
            var requisition = _data.RequisitionModels.FirstOrDefault(x => x.Id.Equals(pageState.Requisition.Id));
            var scaffoldStatus = _data.ScaffoldStatusModels.FirstOrDefault(x => x.Id.Equals(requisition?.ScaffoldStatusId));
            var variousWorkTypes = _data.WorkTypeModels.Where(x => x.ScaffoldStatusId != null && x.ScaffoldStatusId.Equals(requisition?.ScaffoldStatusId));

            WorkTypeModel useWorkType = null;
            // Keeps the current work type only if it belongs to the requisition's scaffold status.
            if (pageState.WorkType != null)
            {
                useWorkType = variousWorkTypes.FirstOrDefault(x => x.Id.Equals(pageState.WorkType.Id));
            }
            // Otherwise falls back to the default work type of that status.
            if (useWorkType == null)
            {
                useWorkType = variousWorkTypes.FirstOrDefault(x => x.Id.Equals(scaffoldStatus?.DefaultWorkTypeId));
            }
            if (useWorkType != null)
            {
                return CreateWorkTypeViewModel(useWorkType);
            }
            // If neither is found, the page's work type is returned unchanged, even when it does
            // not match the requisition.
            return pageState.WorkType;
        }

        //#334731 Arbeitskarte, nur erlaubte Arbeitstypen anbieten
        private IEnumerable<WorkTypeModel> GetAvailableStatusesFromStatusLogic(ScaffoldModel selectedScaffold)
        {
            // Status-logic rows whose parent is the scaffold's current status give the child
            // statuses it may move to.
            var availableScaffoldStatuses = _data.ScaffoldStatusLogicModels.Where(x => x.ParentStatusId.Equals(selectedScaffold.ScaffoldStatusId));
            var workTypesToOverview = _data.WorkTypeModels.Where(x => x.ScaffoldStatusId != null && x.ScaffoldStatusId.Equals(selectedScaffold.ScaffoldStatusId)).OrderBy(x => x.OrderId);
            // Bookable work types whose status is one of those allowed children.
            var bookableWorkTypesLogic = _data.WorkTypeModels.Where(x => x.IsBookableOnScaffolds && availableScaffoldStatuses.Any(a => a.ChildStatusId.Equals(x.ScaffoldStatusId))).OrderBy(x => x.OrderId);
            // Bookable work types with no status are offered for any scaffold.
            var bookableWorkTypesNull = _data.WorkTypeModels.Where(x => x.IsBookableOnScaffolds && String.IsNullOrEmpty(x.ScaffoldStatusId)).OrderBy(x => x.OrderId);
            var alleBuchbarenAlsMasterDetailslogic = bookableWorkTypesLogic.Concat(bookableWorkTypesNull).ToList();

            // Work types of the current status are appended after the others, and any already
            // present are skipped. Example: status S allows T, with A bookable on T, B bookable
            // without a status, and C on S; the result is A, B, C.
            foreach (var workTypeByCurrentStatus in workTypesToOverview)
            {
                if (!alleBuchbarenAlsMasterDetailslogic.Any(x => x.Id.Equals(workTypeByCurrentStatus.Id)))
                {
                    alleBuchbarenAlsMasterDetailslogic.Add(workTypeByCurrentStatus);
                }
            }
            return alleBuchbarenAlsMasterDetailslogic;
        }

        private PairViewModel CreateWorkTypeViewModel(WorkTypeModel workTypeModel)
        {
            return new PairViewModel()
            {
                Id = workTypeModel.Id,
                Label = workTypeModel.Label,
                IsDeleted = workTypeModel.IsDeleted,
            };
        }
    }
}
