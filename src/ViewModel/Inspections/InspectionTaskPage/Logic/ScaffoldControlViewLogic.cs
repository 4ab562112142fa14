/*
 * Works out the scaffold dropdown's options, selection and rules from the inspection task page
 * state. The option list is narrowed according to ChangeSource, the control that changed last. A
 * project change filters the list by project, an area change filters it by area, and date or
 * ready-to-sync changes keep the list already held in the page state. The selection is always the
 * page's SelectedScaffold, which stays mandatory until one is chosen. An unlisted ChangeSource
 * value throws ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic;

public class ScaffoldControlViewLogic : IScaffoldControlViewLogic
{
    private readonly IAppDataContainer _data;
    private readonly IInspectionTaskViewLogicHelper _helper;

    public ScaffoldControlViewLogic(IAppDataContainer data, IInspectionTaskViewLogicHelper helper)
    {
        _data = data;
        _helper = helper;
    }

    public List<DropDownViewModel> GetControlSourceData(InspectionTaskPageState pageState)
    {
        // Read-only mode hands the list building to the helper, together with the current
        // scaffold.
        if (pageState.PageMode == ViewModel.Enums.PageMode.ReadOnly)
            return _helper.HandleReadOnlyMode(pageState, pageState.SelectedScaffold);

        switch (pageState.ChangeSource)
        {
            // No change source, a scaffold pick or a page load all show every scaffold, so picking
            // a scaffold never narrows its own list.
            case InspectionTaskChangeSource.NotSet:
            case InspectionTaskChangeSource.SelectedScaffold:
            case InspectionTaskChangeSource.LoadPage:
                return _data.ScaffoldModels
                    .Select(x => _helper.CreateScaffoldViewModel(x))
                    .ToList();
            case InspectionTaskChangeSource.SelectedProject:
                // A cleared project widens the list back to all scaffolds.
                if (pageState.Project == null)
                    return _data.ScaffoldModels.Select(x => _helper.CreateScaffoldViewModel(x)).ToList();
                return _helper.GetScaffoldsByProject(pageState.Project.Id)
                    .Select(x => _helper.CreateScaffoldViewModel(x)).ToList();
            case InspectionTaskChangeSource.SelectedArea:
                // Clearing the area falls back to the project's scaffolds, or to every scaffold
                // when no project is picked.
                if (pageState.Area == null && pageState.Project == null)
                    return _data.ScaffoldModels.Select(x => _helper.CreateScaffoldViewModel(x)).ToList();
                if (pageState.Area == null)
                    return _helper.GetScaffoldsByProject(pageState.Project.Id)
                        .Select(x => _helper.CreateScaffoldViewModel(x)).ToList();
                // Once an area is chosen, only scaffolds whose AreaId equals it are shown, and the
                // project is ignored. For example, area 7 keeps only scaffolds with AreaId 7.
                return _data.ScaffoldModels
                    .Where(x => x.AreaId == pageState.Area.Id)
                    .ToList()
                    .Select(x => _helper.CreateScaffoldViewModel(x)).ToList();
            // Date and ready-to-sync changes do not affect scaffolds, so the existing list is
            // returned without being rebuilt.
            case InspectionTaskChangeSource.PlannedInspectionDate:
            case InspectionTaskChangeSource.IsReadyToSync:
                return pageState.Scaffolds;
            // Any new InspectionTaskChangeSource value must be added to this switch, or it throws
            // here.
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public DropDownViewModel GetControlSelectedItem(InspectionTaskPageState pageState)
    {
        // Every known source returns the same value, so the switch serves only to reject unknown
        // values.
        switch (pageState.ChangeSource)
        {
            case InspectionTaskChangeSource.NotSet:
            case InspectionTaskChangeSource.SelectedProject:
            case InspectionTaskChangeSource.SelectedArea:
            case InspectionTaskChangeSource.SelectedScaffold:
            case InspectionTaskChangeSource.LoadPage:
            case InspectionTaskChangeSource.IsReadyToSync:
            case InspectionTaskChangeSource.PlannedInspectionDate:
                return pageState.SelectedScaffold;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public bool GetControlIsEnabled(InspectionTaskPageState pageState)
    {
        // This follows the same rule as the date control: the dropdown is locked once the task is
        // ready to sync or the page is read-only.
        if (pageState.IsReadyToSync == true)
            return false;

       return pageState.PageMode != ViewModel.Enums.PageMode.ReadOnly;
    }

    public bool GetControlIsMandatory(InspectionTaskPageState pageState)
    {
        // The dropdown is mandatory only while nothing is selected, and it becomes optional as
        // soon as a scaffold is chosen.
        return pageState.SelectedScaffold == null;
    }

    public bool GetControlIsVisible(InspectionTaskPageState pageState)
    {
        return true;
    }
}
