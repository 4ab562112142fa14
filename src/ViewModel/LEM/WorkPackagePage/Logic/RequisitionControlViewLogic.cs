/*
 * Supplies the contents and state of a requisition drop-down on a work package page.
 * GetControlSourceData picks a set of requisition models based on which control the helper reports
 * as the change source. Most paths then go through
 * CreateSortedAndFilteredByDateRequisitionViewModelsList, which filters by LEM date and retention
 * period, sorts by team and progress, and joins scaffold status and scaffold data into view
 * models. The other public methods derive the selected item, visibility, enabled state and
 * mandatory state from the same page state. The data container is read throughout, and sorting
 * needs the manager's current LEM id to exist among its LEM models, because First throws
 * otherwise.
 */
using System.Diagnostics.CodeAnalysis;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;
using ZalreTia.ViewModel.Interfaces.Movement.Logic.DeliveryAndReturn;
using ZalreTia.ViewModel.LEM.WorkPackagePage;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic
{
    /// <summary>
    /// Implements both the work package requisition logic interface and the generic drop-down logic
    /// for RequisitionViewModel over WorkPackagePageState; the attribute keeps the class out of
    /// code coverage measurement.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RequisitionControlViewLogic : ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic.IRequisitionControlViewLogic, IDropDownControlViewLogic<RequisitionViewModel, WorkPackagePageState>
    {
        #region Properties

        /// <summary>
        /// In-memory models for requisitions, scaffolds, areas, work types, teams, timelines and
        /// movement types, read directly by most methods.
        /// </summary>
        private readonly IAppDataContainer _data;
        /// <summary>
        /// Source of the requisitions belonging to one scaffold id, used by every scaffold-based
        /// lookup.
        /// </summary>
        private readonly IAppDataContainerService _appDataContainerService;
        /// <summary>
        /// Supplies the feature flag, the change-source tests, scaffold and work type lookups, and
        /// scaffold view model creation.
        /// </summary>
        private readonly IWorkPackageViewLogicHelper _helper;
        /// <summary>
        /// Gives the current LEM id, whose team decides the first sort groups.
        /// </summary>
        private readonly ILemManager _lemManager;
        /// <summary>
        /// Decides whether a requisition falls inside the retention window for its movement type.
        /// </summary>
        private readonly IMovementViewLogicHelper _movementViewLogicHelper;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Stores the injected dependencies as given, with no null checks.
        /// </summary>
        public RequisitionControlViewLogic(IAppDataContainer data, IWorkPackageViewLogicHelper helper, ILemManager lemManager, IAppDataContainerService appDataContainerService, IMovementViewLogicHelper movementViewLogicHelper)
        {
            _data = data;
            _helper = helper;
            _lemManager = lemManager;
            _appDataContainerService = appDataContainerService;
            _movementViewLogicHelper = movementViewLogicHelper;
        }

        #endregion Constructors

        #region Methods

        /// <inheritdoc />
        public List<RequisitionViewModel> GetControlSourceData(WorkPackagePageState pageState)
        {
            // With the feature off the list is empty, matching GetControlIsVisible, which also
            // returns false.
            if (!_helper.IsRequisitionOnJobsiteEnabled)
            {
                return new List<RequisitionViewModel>();
            }

            // Read-only pages show only the current requisition, unfiltered and unsorted.
            if (pageState.PageMode == PageMode.ReadOnly)
            {
                if (pageState.Requisition != null)
                {
                    return new List<RequisitionViewModel> { pageState.Requisition };
                }
                return new List<RequisitionViewModel>();
            }

            // The change-source checks run in this fixed order and the first match decides the
            // list; a completion change returns the list already held in the state without
            // refiltering.
            if (_helper.IsCompletionChangeSource(pageState))
            {
                return pageState.Requisitions;
            }

            if (_helper.IsWorkTypeChangeSource(pageState))
            {
                if (pageState.SelectedScaffold != null)
                {
                    if (pageState.WorkType == null)
                    {
                        return CreateSortedAndFilteredByDateRequisitionViewModelsList(GetRequisitionsByScaffold(pageState.SelectedScaffold.Id), pageState);
                    }

                    // First throws if the state's work type id is not among the container's work
                    // types, unlike the FirstOrDefault lookup in the fallback path below.
                    var correspondingWorkType = _data.WorkTypeModels.First(x => x.Id == pageState.WorkType.Id);

                    return CreateSortedAndFilteredByDateRequisitionViewModelsList(
                        GetRequisitionsByWorkType(pageState, correspondingWorkType),
                        pageState);
                }

                // With no scaffold selected, a work type change keeps the current list.
                return pageState.Requisitions;
            }

            if (_helper.IsAreaChangeSource(pageState))
            {
                return GetRequisitionsByArea(pageState);
            }

            if (_helper.IsProjectChangeSource(pageState))
            {
                return GetRequisitionsByProject(pageState);
            }

            if (_helper.IsScaffoldChangeSource(pageState))
            {
                // Without a resolvable scaffold, every requisition in the container is offered,
                // still filtered and sorted.
                var scaffold = _helper.GetScaffoldModel(pageState);
                if (scaffold == null)
                {
                    return CreateSortedAndFilteredByDateRequisitionViewModelsList(
                        _data.RequisitionModels,
                        pageState);
                }

                // The scaffold's status can imply a work type; when it does, only that scaffold's
                // requisitions with the work type's status are offered.
                var workTypeModelByScaffoldStatus = _helper.GetWorkTypeModelByScaffoldStatusId(scaffold.ScaffoldStatusId);

                if (workTypeModelByScaffoldStatus != null)
                {
                    var requisitionModels = GetRequisitionsByWorkType(scaffold.Id, workTypeModelByScaffoldStatus);

                    return CreateSortedAndFilteredByDateRequisitionViewModelsList(
                        requisitionModels,
                        pageState);
                }

                // No work type matches the status, so all requisitions of the selected scaffold
                // are offered.
                var requisitionModelsBasedOnSelectedScaffold = GetRequisitionsByScaffold(
                    pageState.SelectedScaffold?.Id);

                return CreateSortedAndFilteredByDateRequisitionViewModelsList(
                    requisitionModelsBasedOnSelectedScaffold,
                    pageState);
            }

            if (_helper.IsRequisitionChangeSource(pageState))
            {
                if (pageState.Requisition != null)
                {
                    // Selecting a requisition narrows the list to requisitions of the same
                    // scaffold that share its scaffold status.
                    var requisitionBasedOnScaffoldStatus = GetRequisitionsByScaffold(pageState.Requisition.Scaffold?.Id)
                        .Where(x => x.ScaffoldStatusId == pageState.Requisition.ScaffoldStatus?.Id).ToList();

                    return CreateSortedAndFilteredByDateRequisitionViewModelsList(
                        requisitionBasedOnScaffoldStatus,
                        pageState);
                }

                if (pageState.SelectedScaffold != null)
                {
                    var requisitionsBasedOnSelectedScaffold = GetRequisitionsByScaffold(
                        pageState.SelectedScaffold.Id);

                    return CreateSortedAndFilteredByDateRequisitionViewModelsList(
                        requisitionsBasedOnSelectedScaffold,
                        pageState);
                }

                // No requisition and no scaffold selected, so the whole container is offered.
                return CreateSortedAndFilteredByDateRequisitionViewModelsList(
                    _data.RequisitionModels,
                    pageState);
            }

            // Reached when no change source matched, as on initial load; scaffold first, then work
            // type, then project and area decide the scope.
            var scaffoldModel = _helper.GetScaffoldModel(pageState);
            if (scaffoldModel != null)
            {
                if (_helper.IsScaffoldChangeSource(pageState))
                {
                    var workTypeModelByScaffoldStatus = _helper.GetWorkTypeModelByScaffoldStatusId(scaffoldModel.ScaffoldStatusId);

                    if (workTypeModelByScaffoldStatus != null)
                    {
                        var requisitionModels = GetRequisitionsByWorkType(pageState, workTypeModelByScaffoldStatus);

                        return CreateSortedAndFilteredByDateRequisitionViewModelsList(
                               requisitionModels,
                               pageState);
                    }
                }

                // An unknown work type id falls through to the scaffold-only list instead of
                // throwing.
                if (pageState.WorkType != null)
                {
                    var workType = _data.WorkTypeModels
                        .FirstOrDefault(x => x.Id == pageState.WorkType.Id);

                    if (workType != null)
                    {

                        var requisitionModels = GetRequisitionsByWorkType(pageState, workType);

                        return CreateSortedAndFilteredByDateRequisitionViewModelsList(
                               requisitionModels,
                               pageState);
                    }
                }

                var relevantRequisitions = GetRequisitionsByScaffold(
                    pageState.SelectedScaffold?.Id);

                return CreateSortedAndFilteredByDateRequisitionViewModelsList(
                       relevantRequisitions,
                       pageState);
            }

            // With no scaffold, the helper narrows by the selected project and area.
            var requisitionsByProjectAndArea = _helper.GetRequisitionsByProjectAndArea(pageState);

            return CreateSortedAndFilteredByDateRequisitionViewModelsList(
                requisitionsByProjectAndArea,
                pageState);
        }

        /// <inheritdoc />
        public RequisitionViewModel? GetControlSelectedItem(WorkPackagePageState pageState)
        {
            // Changing project, area or scaffold clears the selection, since the list is rebuilt
            // for the new scope.
            if (_helper.IsProjectChangeSource(pageState))
            {
                return null;
            }

            if (_helper.IsAreaChangeSource(pageState))
            {
                return null;
            }

            if (_helper.IsScaffoldChangeSource(pageState))
            {
                return null;
            }

            // A requisition or work type that was just cleared also clears the selection; every
            // other case keeps the state's requisition.
            if (_helper.IsRequisitionChangeSource(pageState) && pageState.Requisition == null)
            {
                return null;
            }

            if (_helper.IsWorkTypeChangeSource(pageState) && pageState.WorkType == null)
            {
                return null;
            }

            return pageState.Requisition;
        }

        /// <inheritdoc />
        public bool GetControlIsVisible(WorkPackagePageState pageState)
        {
            // Visibility depends only on the feature flag, not on page state.
            return _helper.IsRequisitionOnJobsiteEnabled;
        }

        /// <inheritdoc />
        public bool GetControlIsEnabled(WorkPackagePageState pageState)
        {
            // The result also switches the date and retention filtering on or off, since the list
            // builder passes it to FilterRequisitionsByDate.
            return pageState.PageMode != PageMode.ReadOnly && pageState.SelectedScaffold != null;
        }

        /// <inheritdoc />
        public bool GetControlIsMandatory(WorkPackagePageState pageState)
        {
            if (!_helper.IsRequisitionOnJobsiteEnabled)
            {
                return false;
            }

            // Mandatory only while a work type is chosen and no requisition is selected yet; once
            // one is selected this returns false.
            if (pageState.WorkType != null && pageState.Requisition == null)
            {
                var workType = _data.WorkTypeModels.FirstOrDefault(x => x.Id == pageState.WorkType.Id);
                if (workType != null)
                {
                    // Example: a work type with RequisitionIsMandatory false is still mandatory
                    // when the selected scaffold has any requisition whose status equals the work
                    // type's status.
                    if (workType.RequisitionIsMandatory)
                    {
                        return true;
                    }
                    if (_data.RequisitionModels.Any(x => (x.ScaffoldId.Equals(pageState.SelectedScaffold?.Id) && x.ScaffoldStatusId == workType.ScaffoldStatusId)))
                    {
                        return true;
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// Returns a sorted list of <see cref="RequisitionModel"/> according to the property of Completion.
        /// </summary>
        /// <param name="requisitionModels">The list to be sorted.</param>
        /// <returns>The sorted list of <see cref="RequisitionModel"/>.</returns>
        private List<RequisitionModel> GetSortedRequsitionModels(List<RequisitionModel> requisitionModels)
        {
            // Splits requisitions into four ordered groups: the current LEM's team without
            // progress, that team in progress, other teams without progress, other teams in
            // progress.
            var noProgressSameTeam = new List<RequisitionModel>();
            var progressSameTeam = new List<RequisitionModel>();
            var noProgressAllTeam = new List<RequisitionModel>();
            var progressAllTeam = new List<RequisitionModel>();
            // First throws if the current LEM id is not among the LEM models.
            var lemModel = _data.LemModels.First(x => x.Id == _lemManager.CurrentLemId);
            foreach (var model in requisitionModels)
            {
                if (model.TeamId == lemModel.TeamId)
                {
                    // Null and zero completion count as no progress; completion of 100 or more
                    // matches neither branch, so finished requisitions are dropped from the
                    // result.
                    if (model.Completion == null || model.Completion == 0)
                    {
                        noProgressSameTeam.Add(model);
                    }
                    else if (model.Completion < 100)
                    {
                        progressSameTeam.Add(model);
                    }
                }
                else
                {
                    if (model.Completion == null || model.Completion == 0)
                    {
                        noProgressAllTeam.Add(model);
                    }
                    else if (model.Completion < 100)
                    {
                        progressAllTeam.Add(model);
                    }
                }
            }

            // No-progress groups sort by PlannedDate and in-progress groups by ActualDate.
            // Example: with team T current, T at 0%, T at 40%, another team at null and T at 100%
            // come out as the first three in that order, and the last is removed.
            return
                   noProgressSameTeam.OrderBy(x => x.PlannedDate)
                   .Concat(progressSameTeam.OrderBy(x => x.ActualDate))
                   .Concat(noProgressAllTeam.OrderBy(x => x.PlannedDate))
                   .Concat(progressAllTeam.OrderBy(x => x.ActualDate))
                   .ToList();
        }

        /// <summary>
        /// Returns a sorted list of <see cref="RequisitionViewModel"/> by area id according to the property of Completion.
        /// </summary>
        /// <param name="pageState">The state of the page.</param>
        /// <returns>The sorted list of <see cref="RequisitionViewModel"/>.</returns>
        private List<RequisitionViewModel> GetRequisitionsByArea(WorkPackagePageState pageState)
        {
            // Without an area the scope widens to the project, or to all requisitions when no
            // project is set either.
            if (pageState.Area == null)
            {
                if (pageState.Project == null)
                {
                    return CreateSortedAndFilteredByDateRequisitionViewModelsList(_data.RequisitionModels, pageState);
                }
                return GetRequisitionsByProject(pageState);
            }

            // An inner join, so requisitions whose scaffold is not in the container are left out;
            // only scaffolds in the selected area count.
            var requisitionModels = _data.ScaffoldModels.Join(
                                            _data.RequisitionModels,
                                            scaffold => scaffold.Id,
                                            requisition => requisition.ScaffoldId,
                                            (scaffold, requisition) => new { Scaffold = scaffold, Requisition = requisition })
                                        .Where(x => x.Scaffold.AreaId.Equals(pageState.Area.Id))
                                        .Select(x => x.Requisition)
                                        .ToList();

            return CreateSortedAndFilteredByDateRequisitionViewModelsList(requisitionModels, pageState);
        }

        /// <summary>
        /// Returns a sorted list of <see cref="RequisitionViewModel"/> by project id according to the property of Completion.
        /// </summary>
        /// <param name="pageState"> The page state.</param>
        /// <returns> The sorted list of <see cref="RequisitionViewModel"/>.</returns>
        private List<RequisitionViewModel> GetRequisitionsByProject(WorkPackagePageState pageState)
        {
            if (pageState.Project == null)
            {
                return CreateSortedAndFilteredByDateRequisitionViewModelsList(_data.RequisitionModels, pageState);
            }

            // Chains area to scaffold to requisition and keeps those whose area belongs to the
            // selected project; requisitions without a known scaffold or area drop out.
            var requisitionModels = _data.AreaModels.Join(
                                            _data.ScaffoldModels,
                                            area => area.Id,
                                            scaffold => scaffold.AreaId,
                                            (area, scaffold) => new { Area = area, Scaffold = scaffold })
                                        .Join(
                                            _data.RequisitionModels,
                                            x => x.Scaffold.Id,
                                            requisition => requisition.ScaffoldId,
                                            (x, requisition) => new { Requisition = requisition, x.Area })
                                        .Where(x => x.Area.ProjectId.Equals(pageState.Project.Id))
                                        .Select(x => x.Requisition)
                                        .ToList();

            return CreateSortedAndFilteredByDateRequisitionViewModelsList(requisitionModels, pageState);
        }

        /// <summary>
        /// Returns the list of <see cref="RequisitionModel"/> of the selected scaffold that match the scaffold status of the work type.
        /// </summary>
        /// <param name="pageState"> The page state.</param>
        /// <param name="workTypeModel"> The work type.</param>
        /// <returns> The list of <see cref="RequisitionModel"/>.</returns>
        private List<RequisitionModel> GetRequisitionsByWorkType(
            WorkPackagePageState pageState,
            WorkTypeModel workTypeModel)
        {
            // Uses the selected scaffold, which may be null; the service decides what a null id
            // returns.
            return GetRequisitionsByWorkType(pageState.SelectedScaffold?.Id, workTypeModel);
        }

        /// <summary>
        /// Returns the list of <see cref="RequisitionModel"/> of the scaffold that match the scaffold status of the work type.
        /// </summary>
        /// <param name="scaffoldId"> The scaffold id.</param>
        /// <param name="workTypeModel"> The work type.</param>
        /// <returns> The list of <see cref="RequisitionModel"/>.</returns>
        private List<RequisitionModel> GetRequisitionsByWorkType(
            string? scaffoldId,
            WorkTypeModel workTypeModel)
        {
            // Keeps only requisitions whose scaffold status equals the status linked to the work
            // type.
            return GetRequisitionsByScaffold(scaffoldId)
                .Where(x => x.ScaffoldStatusId.Equals(workTypeModel.ScaffoldStatusId)).ToList();
        }

        /// <summary>
        /// Returns the list of <see cref="RequisitionModel"/> by scaffold id.
        /// </summary>
        /// <param name="scaffoldId"> The scaffold id.</param>
        /// <returns> The list of <see cref="RequisitionModel"/>.</returns>
        private List<RequisitionModel> GetRequisitionsByScaffold(string? scaffoldId)
        {
            // All per-scaffold requisition lists come from the service rather than the container.
            return _appDataContainerService.GetRequisitions(scaffoldId);
        }

        /// <summary>
        /// Returns a created sorted list of <see cref="RequisitionViewModel"/> according to the requisition models parameter.
        /// </summary>
        /// <param name="requisitionModels">The requisition models.</param>
        /// <param name="pageState">The page state.</param>
        /// <returns> The sorted list of <see cref="RequisitionViewModel"/>.</returns>
        private List<RequisitionViewModel> CreateSortedAndFilteredByDateRequisitionViewModelsList(List<RequisitionModel> requisitionModels, WorkPackagePageState pageState)
        {
            // A null LemDate converts to DateTime.MinValue, which skips the date check but not the
            // retention check; a malformed date string throws.
            requisitionModels = FilterRequisitionsByDate(
                requisitionModels,
                Convert.ToDateTime(pageState.LemDate),
                pageState.MinRetentionDate,
                pageState.MaxRetentionDate,
                GetControlIsEnabled(pageState));

            // Sorting runs after filtering so dropped requisitions never reach the grouping step.
            requisitionModels = GetSortedRequsitionModels(requisitionModels);

            // Join keeps the order of the outer sequence, so the sort order survives; requisitions
            // whose status or scaffold is missing from the container are silently dropped.
            return requisitionModels
                    .Join(_data.ScaffoldStatusModels,
                        requisition => requisition.ScaffoldStatusId,
                        scaffoldStatus => scaffoldStatus.Id,
                        (requisition, scaffoldStatus) => new
                        {
                            Requisition = requisition,
                            ScaffoldStatus = scaffoldStatus,
                        })
                    .Join(_data.ScaffoldModels,
                        x => x.Requisition.ScaffoldId,
                        scaffold => scaffold.Id,
                        (item, scaffold) => new
                        {
                            item.Requisition,
                            item.ScaffoldStatus,
                            Scaffold = scaffold,
                        })
                    .Select(x => new RequisitionViewModel
                    {
                        Scaffold = _helper.CreateScaffoldViewModel(x.Scaffold),
                        ScaffoldStatus = new ScaffoldStatusViewModel
                        {
                            Id = x.ScaffoldStatus.Id,
                            Label = x.ScaffoldStatus.Label,
                            ShowCompletionSlider = x.ScaffoldStatus.ShowCompletionSlider,
                            IsDeleted = x.ScaffoldStatus.IsDeleted,
                        },
                        CostCode1Id = x.Requisition.CostCode1Id,
                        CostCode2Id = x.Requisition.CostCode2Id,
                        CostCode3Id = x.Requisition.CostCode3Id,
                        Id = x.Requisition.Id,
                        Label = GetRequisitionLabel(x.Requisition),
                        IsDeleted = x.Requisition.IsDeleted,
                        Comment = x.Requisition.Comment,
                    })
                    .ToList();
        }

        /// <summary>
        /// Builds the display text from completion, label and the team label when the team is
        /// known.
        /// </summary>
        private string GetRequisitionLabel(RequisitionModel requisition)
        {
            var team = _data.TeamModels.FirstOrDefault(t => t.Id == requisition.TeamId);
            // Example: completion 50, label Req1 and team A give "50% - Req1 / A"; a null
            // completion gives "% - Req1".
            var requisitionLabel = $"{requisition.Completion}% - {requisition.Label}";
            if (team != null)
            {
                requisitionLabel += $" / {team.Label}";
            }
            return requisitionLabel;
        }

        /// <summary>
        /// Filters the list of <see cref="RequisitionModel"/> by date and retention period.
        /// </summary>
        /// <param name="requisitionModels">The list to be filtered.</param>
        /// <param name="date">The date.</param>
        /// <returns>The filtered list of <see cref="RequisitionModel"/>.</returns>
        private List<RequisitionModel> FilterRequisitionsByDate(
                List<RequisitionModel> requisitionModels,
                DateTime date,
                DateTime minRetentionDate,
                DateTime maxRetentionDate,
                bool controlIsEnabled)
        {
            // A disabled control, read-only or without a scaffold, gets the list unfiltered.
            var list = requisitionModels;

            if (!controlIsEnabled)
            {
                return list;
            }

            // DateTime.MinValue means no LEM date, so only the retention filter applies.
            if (date != DateTime.MinValue)
            {
                // A requisition stays if it has no dates or either date is on or before the LEM
                // date, and if it has no live 100% timeline entry or all its 100% entries are
                // booked on or after the LEM date. Example: LEM on day 10, requisition dated day
                // 5, completion booked day 12 keeps it; booked day 8 drops it.
                list = requisitionModels.Where(x =>
                    ((string.IsNullOrEmpty(x.Date) && string.IsNullOrEmpty(x.ActualDate)) ||
                        (!string.IsNullOrEmpty(x.Date) && Convert.ToDateTime(x.Date) <= date) ||
                        (!string.IsNullOrEmpty(x.ActualDate) && Convert.ToDateTime(x.ActualDate) <= date)) &&
                        (!_data.ScaffoldTimelineModels.Any(y => y.SourceRequisitionId == x.Id && !y.IsDeleted && (y.Percent == 100)) ||
                        _data.ScaffoldTimelineModels.Where(z => z.SourceRequisitionId == x.Id && z.Percent == 100).All(z => Convert.ToDateTime(z.BookingDate) >= date))).ToList();
            }

            // Each remaining requisition is checked against the retention window using the
            // movement type mapped from its requisition type.
            list = list.Where(r => _movementViewLogicHelper.IsRequisitionInRetentionPeriod(r, GetMovementType(r), minRetentionDate, maxRetentionDate)).ToList();

            return list;
        }

        private string GetMovementType(RequisitionModel requisitionModel)
        {
            // First throws when no default movement type maps the requisition type; with several,
            // the first in container order is used.
            return _data.DefaultMovementTypeModels.Where(x => x.RequisitionTypeId == requisitionModel.RequisitionTypeId).Select(x => x.MovementTypeId).First();
        }

        #endregion Methods
    }
}
