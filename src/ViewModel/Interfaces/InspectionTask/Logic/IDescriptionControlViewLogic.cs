/*
 * Derives the inspection description control's enabled state and text from InspectionTaskPageState
 * alone.
 */
using ZalreTia.ViewModel.Inspections.InspectionTaskPage;

namespace ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;

public interface IDescriptionControlViewLogic
{
    bool GetControlIsEnabled(InspectionTaskPageState pageState);
    string GetControlValue(InspectionTaskPageState pageState);
}
