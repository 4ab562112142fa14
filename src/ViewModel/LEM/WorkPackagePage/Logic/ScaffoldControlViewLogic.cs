/*
 * Supplies the scaffold drop-down on the work package page: its options, its selected item, and
 * whether it is enabled, mandatory and visible. Each getter reads the shared WorkPackagePageState.
 * Options and selection both depend on WorkPackageChangeSource, which records the control that
 * last changed. A project, area or requisition choice narrows the scaffold list, while edits to
 * other fields leave the previous list and selection in place.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic;

public class ScaffoldControlViewLogic : IScaffoldControlViewLogic, IDropDownControlViewLogic<DropDownViewModel, WorkPackagePageState>
{
    private readonly IAppDataContainer _data;
    private readonly IWorkPackageViewLogicHelper _helper;

    public ScaffoldControlViewLogic(IAppDataContainer data, IWorkPackageViewLogicHelper helper)
    {
        _data = data;
        _helper = helper;
    }

    /// <summary>
    /// Outside read-only mode, the list is rebuilt from the app data only for scaffold, project,
    /// area or requisition changes and page loads; for the other listed change sources, the list
    /// already held in the page state is returned unchanged.
    /// </summary>
    public List<DropDownViewModel> GetControlSourceData(WorkPackagePageState pageState)
    {
        // In read-only mode the helper decides the options from the current selection, and no
        // project or area filtering takes place.
        if (pageState.PageMode == PageMode.ReadOnly)
        {
            return _helper.HandleReadOnlyMode(pageState, pageState.SelectedScaffold);
        }

        // Filtering falls back from narrow to wide. For an area change, a set area filters by
        // AreaId, no area but a project gives that project's scaffolds, and neither gives every
        // scaffold. For a requisition change, the area filter applies only when the requisition is
        // null. An unlisted source throws ArgumentOutOfRangeException.
        return pageState.WorkPackageChangeSource switch
        {
            WorkPackageChangeSource.NotSet or WorkPackageChangeSource.SelectedScaffold
                or WorkPackageChangeSource.LoadPage =>
                    _data.ScaffoldModels.Select(x => _helper.CreateScaffoldViewModel(x)).ToList(),
            WorkPackageChangeSource.SelectedRequisition => pageState.Requisition == null && pageState.Area != null
                ? _data.ScaffoldModels.Where(x => x.AreaId == pageState.Area.Id).ToList()
                    .Select(x => _helper.CreateScaffoldViewModel(x)).ToList()
                : _data.ScaffoldModels.Select(x => _helper.CreateScaffoldViewModel(x)).ToList(),
            WorkPackageChangeSource.SelectedProject => pageState.Project == null
                ? _data.ScaffoldModels.Select(x => _helper.CreateScaffoldViewModel(x)).ToList()
                : _helper.GetScaffoldsByProject(pageState.Project.Id).Select(x => _helper.CreateScaffoldViewModel(x))
                    .ToList(),
            WorkPackageChangeSource.SelectedArea => pageState.Area == null
                ? pageState.Project == null
                    ? _data.ScaffoldModels.Select(x => _helper.CreateScaffoldViewModel(x)).ToList()
                    : _helper.GetScaffoldsByProject(pageState.Project.Id).Select(x => _helper.CreateScaffoldViewModel(x))
                        .ToList()
                : _data.ScaffoldModels.Where(x => x.AreaId == pageState.Area.Id).ToList()
                    .Select(x => _helper.CreateScaffoldViewModel(x)).ToList(),
            WorkPackageChangeSource.SelectedWorkType
                or WorkPackageChangeSource.SelectedScaffoldStatus
                or WorkPackageChangeSource.SelectedCostCode
                or WorkPackageChangeSource.Completion => pageState.Scaffolds,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// Only a requisition change with a requisition set moves the selection, to the scaffold the
    /// helper finds for that requisition Id; every other case keeps SelectedScaffold, and read-only
    /// mode is not checked here.
    /// </summary>
    public DropDownViewModel GetControlSelectedItem(WorkPackagePageState pageState)
    {
        return pageState.WorkPackageChangeSource switch
        {
            WorkPackageChangeSource.SelectedRequisition => pageState.Requisition == null
                ? pageState.SelectedScaffold
                : _helper.CreateScaffoldViewModel(_helper.GetScaffoldModel(pageState.Requisition.Id)),
            WorkPackageChangeSource.NotSet or WorkPackageChangeSource.SelectedScaffold
                or WorkPackageChangeSource.SelectedWorkType or WorkPackageChangeSource.SelectedProject
                or WorkPackageChangeSource.SelectedArea or WorkPackageChangeSource.SelectedScaffoldStatus
                or WorkPackageChangeSource.SelectedCostCode or WorkPackageChangeSource.Completion
                or WorkPackageChangeSource.LoadPage => pageState.SelectedScaffold,
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    public bool GetControlIsEnabled(WorkPackagePageState pageState)
    {
        return pageState.PageMode != PageMode.ReadOnly;
    }

    public bool GetControlIsMandatory(WorkPackagePageState pageState)
    {
        return false;
    }

    /// <summary>
    /// Shown only while the helper's IsLemOnJobsiteEnabled flag is set.
    /// </summary>
    public bool GetControlIsVisible(WorkPackagePageState pageState)
    {
        return _helper.IsLemOnJobsiteEnabled;
    }
}
