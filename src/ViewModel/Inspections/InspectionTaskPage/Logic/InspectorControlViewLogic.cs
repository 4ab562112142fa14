/*
 * Drives the inspector drop-down on the inspection task page. It lists active inspectors sorted by
 * label, shows the current choice, and locks the field when the task is ready to sync or the page
 * is read-only.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

namespace ZalreTia.ViewModel.Inspections.InspectionTaskPage.Logic;

public class InspectorControlViewLogic(IAppDataContainer data)
    : IInspectorControlViewLogic
{
    private readonly IAppDataContainer _data = data;

    public List<DropDownViewModel> GetControlSourceData(InspectionTaskPageState pageState)
    {
        // Read-only mode offers only the chosen inspector, or nothing when none is set.
        if (pageState.PageMode == PageMode.ReadOnly)
        {
            if (pageState.SelectedInspector != null)
                return [pageState.SelectedInspector];

            return [];
        }

        // Only people flagged both as inspector and as active are listed. Each is labelled last
        // name then first name, and the list is sorted by that label.
        return new(
            _data.PersonModels
                .Where(p => p.IsInspector && p.IsActive)
                .ToList()
                .Select(x => new DropDownViewModel
                {
                    Id = x.Id,
                    Label = x.LastName + " " + x.FirstName,
                    IsDeleted = x.IsDeleted,
                })
                .OrderBy(x => x.Label));
    }

    public DropDownViewModel? GetControlSelectedItem(InspectionTaskPageState pageState)
    {
        return pageState.SelectedInspector;
    }

    public bool GetControlIsVisible(InspectionTaskPageState pageState)
    {
        return true;
    }

    public bool GetControlIsEnabled(InspectionTaskPageState pageState)
    {
        if (pageState.IsReadyToSync)
            return false;

        return pageState.PageMode != PageMode.ReadOnly;
    }

    public bool GetControlIsMandatory(InspectionTaskPageState pageState)
    {
        return false;
    }
}
