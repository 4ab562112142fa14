/*
 * Supplies the description field's value from the page state and disables editing once the task is
 * ready to sync or the page is read-only.
 */
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic;

public class DescriptionControlViewLogic
    : IDescriptionControlViewLogic
{
    public bool GetControlIsEnabled(InspectionTaskPageState pageState)
    {
        if (pageState.IsReadyToSync)
            return false;

        return pageState.PageMode != PageMode.ReadOnly;
    }

    public string GetControlValue(InspectionTaskPageState pageState)
    {
        return pageState.Description;
    }
}
