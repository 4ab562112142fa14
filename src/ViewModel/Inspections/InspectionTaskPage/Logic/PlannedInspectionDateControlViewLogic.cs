/*
 * Gives the planned inspection date control its state. It is disabled once the task is ready to
 * sync or the page is read-only, takes its value straight from the page state and is always
 * mandatory.
 */
using System;
using ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic;

public class PlannedInspectionDateControlViewLogic : IPlannedInspectionDateControlViewLogic
{
    public bool GetControlIsEnabled(InspectionTaskPageState pageState)
    {
        if (pageState.IsReadyToSync == true)
            return false;

        return pageState.PageMode != ViewModel.Enums.PageMode.ReadOnly;
    }

    public DateTime? GetControlValue(InspectionTaskPageState pageState)
    {
        return pageState.PlannedInspectionDate;
    }

    public bool GetControlIsMandatory(InspectionTaskPageState pageState)
    {
        return true;
    }
}
